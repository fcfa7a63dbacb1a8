/*
 * Runs a live speech-translation session from the default microphone. After checks for login,
 * balance and audio devices, it fetches an authorization token and region and posts a start
 * charge. It then creates a Speech SDK TranslationRecognizer and SpeechSynthesizer and records the
 * microphone to a wav file. Partial results fill two text blocks, and final results are appended
 * to a bound list, stored in SQLite history and spoken aloud. While IsStart is true, one
 * background thread shows elapsed seconds and saves history every ten seconds, and another posts
 * charges about once a minute. A failed charge ends the session, and a DispatcherTimer refreshes
 * the token every eight minutes.
 */
using System.Collections.ObjectModel;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.CognitiveServices.Speech;
using Microsoft.CognitiveServices.Speech.Audio;
using Microsoft.CognitiveServices.Speech.Translation;
using FentaLia.Common;
using FentaLia.Model;
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using FentaLia.Utils;
using WpfAppTest;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.dialog;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;
using OftenUtils = WpfAppTest.Common.OftenUtils;

namespace FentaLia.window;

public partial class HeadsetWindow : Window
{
    /// <summary>
    /// Bound to listBox in the constructor, so every Add appears in the UI; items are added from
    /// the UI thread via Dispatcher.Invoke.
    /// </summary>
    private readonly ObservableCollection<TranslateTextBean> TranslateTextBeans = new();
    /// <summary>
    /// Set by a successful continuation charge (type 2); the billing thread counts WaitTimes only
    /// while this is true.
    /// </summary>
    private bool IsSuccess;
    /// <summary>
    /// Loop condition for both background threads. StartRecon sets it and StopRecon clears it.
    /// </summary>
    private bool IsStart;
    /// <summary>
    /// Session key in yyyyMMddHHmmss form, set in InitWrRecon. It prefixes the wav file name and
    /// links history rows to the session.
    /// </summary>
    private string CreateTime = "";
    private string AudioFilePath = "";
    /// <summary>
    /// An empty token or area makes StartRecognizeAsync fetch a new pair before starting.
    /// </summary>
    private string WrToken = "";
    private string WrArea = "";
    /// <summary>
    /// Bill number returned by the start charge and sent as "no" in every later charge request.
    /// </summary>
    private string BillNumber = "";
    private string fromName = "英语（美国）";
    private string fromKey = "en-US";
    private string toKey = "zh-Hans";
    private string toName = "简体中文";
    /// <summary>
    /// Stays empty until a target language with at least one voice is selected.
    /// </summary>
    private string voiceKey = "";
    /// <summary>
    /// Kept as a string and parsed with Convert.ToInt32 wherever a size is needed.
    /// </summary>
    private string fontSize = "16";

    private SpeechSynthesizer? SpeechSynthesizer;
    private TranslationRecognizer? TranslationRecognizer;
    /// <summary>
    /// Seconds counted since the last successful continuation charge.
    /// </summary>
    private int WaitTimes;
    private MicrophoneRecorder? microphoneRecorder;
    private DispatcherTimer? TokenTimer;

    /// <summary>
    /// Closing, not Closed, is wired to Window_Closed. InitLan is async void and finishes after the
    /// constructor returns.
    /// </summary>
    public HeadsetWindow()
    {
        InitializeComponent();
        Closing += Window_Closed;
        listBox.ItemsSource = TranslateTextBeans;
        InitLan();
        InitTokenTimer();
    }

    /// <summary>
    /// The saved record is read off the UI thread. Setting SelectedValue raises the selection
    /// handlers whenever a matching item exists, which updates the names, the keys and the voice.
    /// </summary>
    private async void InitLan()
    {
        souce_lan.ItemsSource = OftenUtils.getSuperFromList();
        souce_lan.SelectedValuePath = "Value";
        souce_lan.DisplayMemberPath = "Name";

        target_lan.ItemsSource = OftenUtils.getSuperToList();
        target_lan.SelectedValuePath = "Value";
        target_lan.DisplayMemberPath = "Name";

        cb_zt.ItemsSource = OftenUtils.getFontSizeList();
        cb_zt.SelectedValuePath = "Value";
        cb_zt.DisplayMemberPath = "Name";

        LanRecordsBean? recordsBean = null;
        await Task.Run(() => { recordsBean = LanRecordsManager.Instance.GetDataById(Config.HeadsetType); });
        if (recordsBean is { })
        {
            fromKey = recordsBean.FromKey;
            toKey = recordsBean.ToKey;
            fontSize = recordsBean.FontSize;
        }
        else
        {
            fromKey = "en-US";
            toKey = "zh-Hans";
            fontSize = "16";
        }

        souce_lan.SelectedValue = fromKey;
        target_lan.SelectedValue = toKey;
        cb_zt.SelectedValue = fontSize;

        SetFont();
    }

    /// <summary>
    /// Only the partial-result text block is resized here; list items take their size when they are
    /// created.
    /// </summary>
    public void SetFont()
    {
        var size = Convert.ToInt32(fontSize);
        OriginalText.FontSize = size;
    }

    /// <summary>
    /// If the target language has no voices, the previous voiceKey is kept.
    /// </summary>
    private string GetVoiceKey()
    {
        var list = OftenUtils.getVoiceList(toKey);
        if (list.Count > 0)
        {
            voiceKey = list[0].Value.ToString();
        }

        return voiceKey;
    }

    private void InitTokenTimer()
    {
        TokenTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromMinutes(8)
        };
        TokenTimer.Tick += Token_Timer_Tick;
        TokenTimer.Start();
    }

    /// <summary>
    /// On success the key is decrypted and pushed into a live recognizer and synthesizer, so a
    /// running session keeps working. Any failure clears the token and area so the next start
    /// fetches them again.
    /// </summary>
    private async void Token_Timer_Tick(object? sender, EventArgs e)
    {
        var responseData =
            await HttpUtils.BaseGetAsync<DefaultKeyBean>(HttpUrl.GetWrToken, null, true, 30);
        if (responseData is { IsSucceed: true })
        {
            if (responseData.Result != null)
            {
                var wrBean = responseData.Result;
                if (wrBean != null)
                {
                    WrToken = Encrypt.DecryptStr(wrBean.Key);
                    WrArea = wrBean.Area;
                    if (TranslationRecognizer != null)
                    {
                        TranslationRecognizer.AuthorizationToken = WrToken;
                    }

                    if (SpeechSynthesizer != null)
                    {
                        SpeechSynthesizer.AuthorizationToken = WrToken;
                    }
                }
                else
                {
                    WrToken = "";
                    WrArea = "";
                }
            }
            else
            {
                WrToken = "";
                WrArea = "";
            }
        }
        else
        {
            WrToken = "";
            WrArea = "";
        }
    }

    private void souce_lan_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (souce_lan.SelectedItem is LanSuperBean item1)
        {
            fromKey = item1.Value;
            fromName = item1.Name;
        }
    }

    /// <summary>
    /// Reselects the voice so that it matches the new target language; the synthesizer uses
    /// voiceKey only when InitWrRecon builds it.
    /// </summary>
    private void target_lan_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (target_lan.SelectedItem is LanSuperBean item2)
        {
            toKey = item2.Value;
            toName = item2.Name;
            GetVoiceKey();
        }
    }

    private void cb_zt_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (cb_zt.SelectedItem is CheckBoxItem item3)
        {
            fontSize = item3.Value;
        }
    }

    /// <summary>
    /// Any exception from DragMove is ignored, so a press that cannot start a drag does nothing.
    /// </summary>
    private void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
    {
        try
        {
            DragMove();
        }
        catch
        {
        }
    }

    /// <summary>
    /// A running session first gets a stop charge (type 3), which also stops recognition, before
    /// the window closes.
    /// </summary>
    private async void ToggleButton_Click(object sender, RoutedEventArgs e)
    {
        if (IsStart)
        {
            await Deduction(GetPostJson(3), true, 3);
        }
        Close();
    }

    /// <summary>
    /// Acts as the start/stop toggle. Starting requires login, a positive IsHaveMoney(6) result and
    /// at least one input device, checked in that order; each failure shows a toast and returns.
    /// </summary>
    private async void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (IsStart)
        {
            await Deduction(GetPostJson(3), true, 3);
        }
        else
        {
            var isLogined = await OftenUtils.IsLoginAsync();
            if (!isLogined)
            {
                OftenUtils.ShowToast("请先登录");
                return;
            }

            var isHaveMoney = await OftenUtils.IsHaveMoney(6);
            if (!isHaveMoney)
            {
                OftenUtils.ShowToast("余额不足，请充值");
                return;
            }

            var inDeviceList = OftenUtils.GetInDeviceList();
            if (inDeviceList.Count <= 0)
            {
                OftenUtils.ShowToast("可使用音频设备为空，请检查麦克风或扬声器");
                return;
            }
            await StartRecognizeAsync();
        }
    }

    /// <summary>
    /// Fetches a token only when one is missing, then posts the start charge. On success Deduction
    /// builds the recognizer and starts the session.
    /// </summary>
    private async Task StartRecognizeAsync()
    {
        try
        {
            SetFont();
            TranslateTextBeans.Clear();
            if (string.IsNullOrEmpty(WrToken) || string.IsNullOrEmpty(WrArea))
            {
                // Disables the button and shows the loading animation while the request runs;
                // every failure path turns it back on.
                SetStartState(false);
                var responseData =
                    await HttpUtils.BaseGetAsync<DefaultKeyBean>(HttpUrl.GetWrToken, null, true, 30);
                if (responseData is { IsSucceed: true })
                {
                    if (responseData.Result != null)
                    {
                        var wrBean = responseData.Result;
                        if (wrBean != null)
                        {
                            WrToken = Encrypt.DecryptStr(wrBean.Key);
                            WrArea = wrBean.Area;
                            await Deduction(GetPostJson(1), true, 1);
                        }
                        else
                        {
                            WrToken = "";
                            WrArea = "";

                            Dispatcher.Invoke(delegate
                            {
                                SetStartState(true);
                                OftenUtils.ShowToast("网络异常，服务连接失败！");
                            });
                        }
                    }
                    else
                    {
                        WrToken = "";
                        WrArea = "";

                        Dispatcher.Invoke(delegate
                        {
                            SetStartState(true);
                            OftenUtils.ShowToast("网络异常，服务连接失败！");
                        });
                    }
                }
                else
                {
                    WrToken = "";
                    WrArea = "";

                    Dispatcher.Invoke(delegate
                    {
                        SetStartState(true);
                        OftenUtils.ShowToast("网络异常，服务连接失败！");
                    });
                }
            }
            else
            {
                await Deduction(GetPostJson(1), true, 1);
            }
        }
        catch (Exception e)
        {
            SetStartState(true);

            OftenUtils.InsertLog("耳机翻译开始翻译时发生异常", e.ToString());

            if (e.Message.Contains("Speech.core.dll"))
            {
                new DownloadSystemWindow().ShowDialog();
            }
        }
    }

    /// <summary>
    /// Builds everything from the current token, area, languages and voice, with one recognition
    /// language and a single target language. The recorder writes 16000 Hz, single-channel audio.
    /// The synthesizer is created without an audio config, so it plays through the default speaker.
    /// </summary>
    private void InitWrRecon()
    {
        var translationConfig = SpeechTranslationConfig.FromAuthorizationToken(WrToken, WrArea);
        translationConfig.SpeechRecognitionLanguage = fromKey;
        translationConfig.AddTargetLanguage(toKey);

        // A new timestamp per start, so each session gets its own wav file and history key.
        CreateTime = DateTime.Now.ToString("yyyyMMddHHmmss");
        AudioFilePath = Config.AudioFilePath + CreateTime + "_Record.wav";
        microphoneRecorder = new MicrophoneRecorder(AudioFilePath, 16000, 1);

        using var audioConfig = AudioConfig.FromDefaultMicrophoneInput();
        TranslationRecognizer = new TranslationRecognizer(translationConfig, audioConfig);
        TranslationRecognizer.Recognizing += TranslationRecognizer_Recognizing_Super;
        TranslationRecognizer.Recognized += TranslationRecognizer_Recognized_Super;

        var speechConfig = SpeechConfig.FromAuthorizationToken(WrToken, WrArea);
        speechConfig.SetSpeechSynthesisOutputFormat(SpeechSynthesisOutputFormat.Raw16Khz16BitMonoPcm);
        speechConfig.SpeechSynthesisVoiceName = voiceKey;
        SpeechSynthesizer = new SpeechSynthesizer(speechConfig);
    }

    /// <summary>
    /// Only one target language is added, so the first translation is the whole result. The list
    /// grows only when both the recognized text and the translation are non-empty. Speaking happens
    /// after the UI update, on the SDK's event thread.
    /// </summary>
    private async void TranslationRecognizer_Recognized_Super(object? sender, TranslationRecognitionEventArgs e)
    {
        var translateS = "";
        foreach (var element in e.Result.Translations)
        {
            translateS = element.Value;
            break;
        }

        //翻译
        Dispatcher.Invoke(delegate
        {
            if (!string.IsNullOrEmpty(e.Result.Text) && !string.IsNullOrEmpty(translateS))
            {
                AddListData(e.Result.Text, translateS);
            }

            scrollViewer.ScrollToEnd();
        });

        if (SpeechSynthesizer != null)
        {
            await SpeechSynthesizer.SpeakTextAsync(translateS);
        }
    }

    /// <summary>
    /// Called repeatedly while speech is in progress; the text blocks are overwritten each time
    /// rather than appended.
    /// </summary>
    private void TranslationRecognizer_Recognizing_Super(object? sender, TranslationRecognitionEventArgs e)
    {
        var translateS = "";
        foreach (var element in e.Result.Translations)
        {
            translateS = element.Value;
        }

        Dispatcher.Invoke(() =>
        {
            OriginalText.Text = e.Result.Text;
            TranslateText.Text = translateS;
        });
    }

    /// <summary>
    /// Builds the same entry as AddListData, but without scrolling or storing to SQLite.
    /// </summary>
    private void AddListLastData(string OriginalText, string TranslateText)
    {
        TranslateTextBeans.Add(new TranslateTextBean(OriginalText, TranslateText,
            Convert.ToInt32(fontSize),
            Convert.ToInt32(fontSize),
            OftenUtils.GetColorBrush(6),
            OftenUtils.GetColorBrush(6),
            true, true));
    }

    /// <summary>
    /// Both texts use the current font size and colour index 6. Each row is stored with its own
    /// timestamp plus CreateTime, so all rows of one session share a key.
    /// </summary>
    private async void AddListData(string OriginalText, string TranslateText)
    {
        TranslateTextBeans.Add(new TranslateTextBean(OriginalText, TranslateText,
            Convert.ToInt32(fontSize),
            Convert.ToInt32(fontSize),
            OftenUtils.GetColorBrush(6),
            OftenUtils.GetColorBrush(6),
            true, true));

        if (TranslateTextBeans.Count > 2)
        {
            listBox.ScrollIntoView(TranslateTextBeans[^1]);
        }

        //Sqlite
        await HistoryListManager.Instance.InsertData(DateTime.Now.ToString("yyyyMMddHHmmss"),
            CreateTime, OriginalText,
            TranslateText);
    }

    /// <summary>
    /// Called from the timer thread, so the elapsed-time text is read through the dispatcher. The
    /// session row is then updated with duration, end time, audio path and a title.
    /// </summary>
    private async void AddHistory()
    {
        var totalTime = "";
        Dispatcher.Invoke(delegate { totalTime = tv_time.Text; });
        //Sqlite
        await HistoryManager.Instance.UpdateData(CreateTime, totalTime, DateTime.Now.ToString("yyyyMMddHHmmss"),
            AudioFilePath, Contants.Headset + DateTime.Now.ToString("yyyyMMddHHmmss"), Config.HeadsetType);
    }


    /// <summary>
    /// The first continuation charge is posted at second 60, and count never returns to 60. After
    /// each success, WaitTimes counts 59 further ticks before the next charge, so a charge goes out
    /// about every minute, for example at seconds 60, 119 and 178 if each request returns within
    /// the same second. A failed charge calls StopRecon, which ends the loop.
    /// </summary>
    private void InitTimer()
    {
        var count = 0;
        WaitTimes = 0;
        IsSuccess = false;
        // With no synchronization context on this thread, the loop continues on a thread-pool
        // thread after the first awaited request.
        var thread = new Thread(async void () =>
        {
            while (IsStart)
            {
                count++;
                if (count == 60)
                {
                    await Deduction(GetPostJson(2), false, 2);
                }
                else
                {
                    if (IsSuccess)
                    {
                        WaitTimes++;
                        if (WaitTimes == 59)
                        {
                            WaitTimes = 0;
                            IsSuccess = false;
                            await Deduction(GetPostJson(2), false, 2);
                        }
                    }
                }

                Thread.Sleep(1000);
            }
        });
        thread.Start();
    }

    /// <summary>
    /// Uses its own counter, separate from the billing thread's. History is saved at 10 s, 20 s and
    /// so on.
    /// </summary>
    private void ShowTimer()
    {
        var count = 0;
        var thread = new Thread(() =>
        {
            while (IsStart)
            {
                count++;
                Dispatcher.Invoke(delegate { tv_time.Text = count + "s"; });
                if (IsDivisibleBy10(count))
                {
                    AddHistory();
                }

                Thread.Sleep(1000);
            }
        });
        thread.Start();
    }

    private static bool IsDivisibleBy10(int num)
    {
        return num % 10 == 0;
    }

    /// <summary>
    /// IsStart must be true before both threads start, or their loops would exit at once. Selectors
    /// and the close button stay locked until StopRecon.
    /// </summary>
    private async void StartRecon()
    {
        SaveLanJson();
        microphoneRecorder?.Start();
        if (TranslationRecognizer != null)
        {
            await TranslationRecognizer.StartContinuousRecognitionAsync();
        }

        IsStart = true;
        ShowTimer();
        InitTimer();

        await Dispatcher.InvokeAsync(() =>
        {
            SetStartState(true);
            SetStartBg(true);
            SetButtonState(false);
        });
    }

    /// <summary>
    /// Clearing IsStart lets both threads exit within one sleep. A final AddHistory records the
    /// last duration before the display resets to 0s.
    /// </summary>
    private async void StopRecon()
    {
        microphoneRecorder?.Stop();
        if (TranslationRecognizer != null)
        {
            await TranslationRecognizer.StopContinuousRecognitionAsync();
        }

        IsStart = false;

        AddHistory();

        await Dispatcher.InvokeAsync(() =>
        {
            SetStartState(true);
            SetStartBg(false);
            SetButtonState(true);

            OriginalText.Text = "";
            TranslateText.Text = "";
            tv_time.Text = "0s";
        });
    }

    /// <summary>
    /// The type is 1 for start, 2 for continue and 3 for stop. A stop calls StopRecon before
    /// posting, and the stop request's result changes nothing. A token error closes the window and
    /// publishes an event, and a message containing the no-balance text opens the recharge dialog.
    /// A failed start restores the button, and a failed continuation ends the session.
    /// </summary>
    private async Task Deduction(string json, bool isShowLoading, int type)
    {
        if (isShowLoading)
        {
            Dispatcher.Invoke(delegate { SetStartState(false); });
        }

        if (type == 3)
        {
            StopRecon();
        }

        var responseSoData =
            await HttpUtils.BasePost<string>(json, HttpUrl.Deduction, true, 30);
        if (responseSoData is { IsSucceed: true })
        {
            if (type == 1)
            {
                if (responseSoData.Result != null)
                {
                    BillNumber = responseSoData.Result;
                }

                InitWrRecon();
                StartRecon();
            }
            else if (type == 2)
            {
                IsSuccess = true;
            }
            else if (type == 3)
            {
            }
        }
        else
        {
            if (responseSoData?.Message != null)
            {
                if (responseSoData.Message == Config.TokenError)
                {
                    //Token失效
                    Dispatcher.Invoke(delegate { Close(); });
                    SimpleEventBus.Publish(new EventMain { IsSend = true, MainType = 0 });
                }
                else if (responseSoData.Message.Contains(Config.NoPoint))
                {
                    Dispatcher.Invoke(delegate { GoRechare(); });
                }
            }


            if (type == 1)
            {
                Dispatcher.Invoke(delegate
                {
                    SetStartState(true);
                    OftenUtils.ShowToast("开始请求失败，请检查网络是否可用！");
                });
            }
            else if (type == 2)
            {
                StopRecon();
            }
        }
    }

    private void GoRechare()
    {
        new TipsCommonWindow(2, "提示", "余额不足，请充值", "立即充值", "", false).ShowDialog();
    }

    /// <summary>
    /// The JSON carries type, status and no. Before any start charge succeeds, "no" is an empty
    /// string.
    /// </summary>
    private string GetPostJson(int status)
    {
        var jsonObject = new JsonObject
        {
            { "type", Config.HeadsetType },
            { "status", status },
            { "no", BillNumber }
        };
        return jsonObject.ToString();
    }

    /// <summary>
    /// true enables the button and shows its label; false disables it and shows the loading
    /// animation.
    /// </summary>
    private void SetStartState(bool isStart)
    {
        brStart.IsEnabled = isStart;
        if (isStart)
        {
            gifImage.Visibility = Visibility.Collapsed;
            lab.Visibility = Visibility.Visible;
        }
        else
        {
            gifImage.Visibility = Visibility.Visible;
            lab.Visibility = Visibility.Collapsed;
        }
    }

    /// <summary>
    /// false locks the language, font size and close controls during a session.
    /// </summary>
    private void SetButtonState(bool state)
    {
        souce_lan.IsEnabled = state;
        target_lan.IsEnabled = state;
        cb_zt.IsEnabled = state;

        close.IsEnabled = state;
    }

    /// <summary>
    /// Switches the button's background and its caption between the running and idle states.
    /// </summary>
    private void SetStartBg(bool isStartB)
    {
        if (isStartB)
        {
            brStart.Background = OftenUtils.GetColorBrush("#EC7A27");
            lab.Content = "结束识别";
            lab.Foreground = OftenUtils.GetColorBrush("#FFFFFF");
        }
        else
        {
            brStart.Background = OftenUtils.GetColorBrush("#0FE3BD");
            lab.Content = "开始识别";
            lab.Foreground = OftenUtils.GetColorBrush("#ffffff");
        }
    }

    /// <summary>
    /// Saved under HeadsetType, so InitLan restores these choices the next time the window opens.
    /// </summary>
    private async void SaveLanJson()
    {
        await LanRecordsManager.Instance.UpdateData(fromName, fromKey,
            toName, toKey, fontSize, Contants.Headset, Config.HeadsetType);
    }

    /// <summary>
    /// Stops the refresh timer so that no token requests are made after the window closes.
    /// </summary>
    private void Window_Closed(object? sender, EventArgs e)
    {
        if (TokenTimer != null)
        {
            TokenTimer.Stop();
            TokenTimer = null;
        }
    }
}
