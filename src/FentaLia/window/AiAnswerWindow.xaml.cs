/*
 * Runs a live speech translation session and a streamed AI answer inside one window. A start click
 * checks login, balance and audio devices, fetches a speech token, builds a TranslationRecognizer
 * fed by the default microphone or by system loopback audio, and starts billing with a type 1
 * deduction. A background loop then counts seconds, updates history and sends periodic type 2
 * charges, while a dispatcher timer renews the token. Finished phrases collect in TbResult, which
 * the answer button posts to the server, splitting the streamed reply into original and translated
 * parts on "@@" markers.
 */
using FentaLia.Common;
using FentaLia.dialog;
using FentaLia.HttpUtis;
using FentaLia.Model;
using FentaLia.Properties;
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using FentaLia.Utils;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.IO;
using System.Net.Http;
using System.Net;
using System.Text.Json.Nodes;
using System.Text.Json;
using System.Text;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows;
using Microsoft.CognitiveServices.Speech.Audio;
using Microsoft.CognitiveServices.Speech.Translation;
using Microsoft.CognitiveServices.Speech;
using NAudio.Wave;
using WpfAppTest;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.dialog;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;

namespace FentaLia.window;

/// <summary>
/// AiAnswerWindow.xaml 的交互逻辑
/// </summary>
public partial class AiAnswerWindow : Window
{
    /// <summary>
    /// Rows bound to LvContent; one row per recognized phrase, keyed by TranslationId.
    /// </summary>
    private readonly ObservableCollection<TranslateTextBean> TranslateTextBeans = new();
    private string FromNameSuper = "英语（美国）";
    /// <summary>
    /// Passed to the recognizer as SpeechRecognitionLanguage and saved as the session's source
    /// language.
    /// </summary>
    private string FromKeySuper = "en-US";//源语言Key
    private string FromTkeySuper = "en";//源语言交换Key
    private string ToNameSuper = "简体中文";
    /// <summary>
    /// Passed to AddTargetLanguage; the translation shown is the last entry of the result's
    /// Translations.
    /// </summary>
    private string ToKeySuper = "zh-Hans";//目标语言Key
    private string ToTkeySuper = "zh-CN";//目标语言交换Key

    /// <summary>
    /// Compared with the microphone entry to choose between microphone input and system loopback
    /// capture; any other value means loopback.
    /// </summary>
    private string deviceName = "系统";
    private string showLanName = "原文译文";
    /// <summary>
    /// Sent as "no" in every deduction request; filled from the result of a successful type 1
    /// request.
    /// </summary>
    private string BillNumber = "";//订单号
    /// <summary>
    /// Timestamp in yyyyMMddHHmmss form; it keys the history record, names the audio file and links
    /// phrase records to the session.
    /// </summary>
    private string CreateTime = "";//开始时间
    private bool IsStart;//是否开始

    private string AudioFilePath = "";//音频文件路径

    private DispatcherTimer TokenTimer;//超精token刷新时间

    /// <summary>
    /// Token and region passed to SpeechTranslationConfig.FromAuthorizationToken; both are cleared
    /// by TokenError.
    /// </summary>
    private string WrToken = "";
    private string WrArea = "";

    private CancellationTokenSource TimeCts;//计时

    /// <summary>
    /// Seconds elapsed in the session; reset on each start, shown in TbTime and saved as the
    /// session length.
    /// </summary>
    private int TimeCount;//计时

    /// <summary>
    /// Set by a successful type 2 deduction; while true the timer loop counts WaitTimes toward the
    /// next charge.
    /// </summary>
    private bool IsSuccess;//是否已经挂机成功扣费
    private int WaitTimes;//等待次数


    private TranslationRecognizer TranReco;//翻译
    /// <summary>
    /// Partial results overwrite the row with this id; a final result increments it so the next
    /// phrase gets a new row.
    /// </summary>
    private int TranslationId = 1;//翻译id
    /// <summary>
    /// Latest partial result, kept so a phrase still in progress can be saved when the session
    /// stops.
    /// </summary>
    private string CenterOriginalText = "";
    private string CenterTranslateText = "";
    private string timeId = ""; //翻译结果唯一id

    private AudioRecorder? audioRecorder; //系统内录
    private MicrophoneRecorder? microphoneRecorder; //麦克风录音
    private WasapiLoopbackCapture recordCapture;//系统录音

    private int AiAnswerId = 1;//回答的id
    private readonly ObservableCollection<AiAnswerBean> AiAnswerBeans = new();
    /// <summary>
    /// True while streamed answer text belongs to the original part of the current answer, false
    /// while it belongs to the translation.
    /// </summary>
    private bool isOriginal = true;
    private bool IsVisibleOriginal = true;//是否可见原文
    private bool IsVisibleTranslate = true;//是否可见译文
    /// <summary>
    /// Font size for answer rows; cycles through 14, 16 and 18.
    /// </summary>
    private int FontSizeI = 14;

    public AiAnswerWindow()
    {
        InitializeComponent();
        LvContent.ItemsSource = TranslateTextBeans;
        LvAiContent.ItemsSource = AiAnswerBeans;
        // Puts the start button in its idle state before the combo boxes are filled.
        SetStartState(0);
        InitDevice();//初始化设备
        InitShowLan();
        InitLan();

    }

    //初始化设备
    private void InitDevice()
    {
        CbSouce.ItemsSource = OftenUtils.getVoiceList();
        CbSouce.SelectedValuePath = "Value";
        CbSouce.DisplayMemberPath = "Name";
        CbSouce.SelectedValue = deviceName;
    }

    //初始化显示语言
    private void InitShowLan()
    {
        CbShow.ItemsSource = OftenUtils.getShowLan();
        CbShow.SelectedValuePath = "Value";
        CbShow.DisplayMemberPath = "Name";
        CbShow.SelectedValue = showLanName;
    }

    //初始化语言相关
    private async void InitLan()
    {
        //获取历史对话语言
        LanRecordsBean? lanRecordsBean = null;
        // Reads the saved language pair off the UI thread; the combo setup below continues on the
        // UI thread after the await.
        await Task.Run(() =>
        {
            lanRecordsBean = LanRecordsManager.Instance.GetDataById(Config.SuperType);
        });

        CbSouceLan.ItemsSource = OftenUtils.getSuperFromList();
        CbSouceLan.SelectedValuePath = "Value";
        CbSouceLan.DisplayMemberPath = "Name";

        CbTargetLan.ItemsSource = OftenUtils.getSuperToList();
        CbTargetLan.SelectedValuePath = "Value";
        CbTargetLan.DisplayMemberPath = "Name";

        // Only the keys are restored; setting SelectedValue below fires the selection handlers,
        // which reload name, key and exchange key from the matching list item.
        if (lanRecordsBean != null)
        {
            FromKeySuper = lanRecordsBean.FromKey;
            ToKeySuper = lanRecordsBean.ToKey;
        }

        CbSouceLan.SelectedValue = FromKeySuper;
        CbTargetLan.SelectedValue = ToKeySuper;
    }

    //设备选择
    private void CbSouce_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        CheckBoxItem? item = (CheckBoxItem?)CbSouce.SelectedItem;//设备选择
        if (item != null)
        {
            deviceName = item.Value;
        }
    }

    //切换语言
    private void IgChange_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Quick swap needs all four keys; if any is empty the user is told to pick the languages
        // by hand.
        if (string.IsNullOrEmpty(FromKeySuper) || string.IsNullOrEmpty(FromTkeySuper) ||
            string.IsNullOrEmpty(ToKeySuper) || string.IsNullOrEmpty(ToTkeySuper))
        {
            OftenUtils.ShowToast("暂不支持该语言的快捷切换，请手动切换");
            return;
        }

        string from = FromKeySuper;
        string fromT = FromTkeySuper;

        string to = ToKeySuper;
        string toT = ToTkeySuper;

        FromKeySuper = toT;
        FromTkeySuper = to;

        ToKeySuper = fromT;
        ToTkeySuper = from;

        // Setting the combos fires their selection handlers, which overwrite the fields from the
        // selected items.
        CbSouceLan.SelectedValue = FromKeySuper;
        CbTargetLan.SelectedValue = ToKeySuper;
    }

    //从XX语言
    private void CbSouceLan_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        LanSuperBean? lan = (LanSuperBean?)CbSouceLan.SelectedItem;
        if (lan != null)
        {
            FromNameSuper = lan.Name;
            FromKeySuper = lan.Value;
            FromTkeySuper = lan.ChangeValue;
        }
    }

    //展示语言
    private void CbShow_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        CheckBoxItem? lan = (CheckBoxItem?)CbShow.SelectedItem;
        if (lan != null)
        {
            showLanName = lan.Value;
            SetDefaultShow();
        }
    }

    private void SetDefaultShow()
    {
        // Unknown mode names leave both visibility flags as they were.
        if (showLanName.Equals("原文译文"))
        {
            IsVisibleOriginal = true;
            IsVisibleTranslate = true;
        }
        else if (showLanName.Equals("仅译文"))
        {
            IsVisibleOriginal = false;
            IsVisibleTranslate = true;
        }
        else if (showLanName.Equals("仅原文"))
        {
            IsVisibleOriginal = true;
            IsVisibleTranslate = false;
        }

        // Existing rows are updated here; new rows take the current flags when created.
        foreach (var item in AiAnswerBeans)
        {
            item.IsVisibleTranslate = IsVisibleTranslate;
            item.IsVisibleOriginal = IsVisibleOriginal;
        }

    }

    //修改字体大小
    private void Border_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
    {
        // Any size other than 14 or 16 wraps back to 14.
        if (FontSizeI == 14)
        {
            FontSizeI = 16;
        }
        else if (FontSizeI == 16)
        {
            FontSizeI = 18;
        }
        else
        {
            FontSizeI = 14;
        }

        foreach (var item in AiAnswerBeans)
        {
            item.FontSize = FontSizeI;
        }
    }

    //目标语言改变
    private void CbTargetLan_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        LanSuperBean? lan = (LanSuperBean?)CbTargetLan.SelectedItem;
        if (lan != null)
        {
            ToNameSuper = lan.Name;
            ToKeySuper = lan.Value;
            ToTkeySuper = lan.ChangeValue;
        }
    }

    //关闭窗口
    private async void ToggleButton_Click(object sender, RoutedEventArgs e)
    {
        // A running session is stopped and charged with a type 3 request before the window closes.
        if (IsStart)
        {
            await Deduction(3);
        }

        Close();
    }

    //窗口推动
    private void TopBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        try
        {
            // DragMove throws if the left button is no longer pressed, so the exception is
            // ignored.
            DragMove();
            WindowState = WindowState.Normal;
        }
        catch
        {
            // ignored
        }
    }

    private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        AiRoleWindow window = new();
        window.ShowDialog();
    }

    //开始/结束
    private async void brStart_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (!await OftenUtils.IsLoginAsync())
        {
            ShowMsg("请先登录");
            return;
        }

        if (!IsStart)
        {
            // The balance must cover the amount 4 before a session can begin.
            if (!await OftenUtils.IsHaveMoney(4))
            {
                ShowMsg("余额不足，请充值");
                return;
            }

            // The required device list matches the capture mode: input devices for the microphone,
            // output devices for loopback.
            List<CheckBoxItem> dataGetList;
            if (deviceName.Equals("麦克风"))
            {
                dataGetList = OftenUtils.GetInDeviceList();
            }
            else
            {
                dataGetList = OftenUtils.GetOutDeviceList();
            }

            if (dataGetList.Count <= 0)
            {
                ShowMsg("可使用音频设备为空，请检查麦克风或扬声器");
                return;
            }

            // GetToken continues the start: recognizer setup, the type 1 charge and then the
            // session itself.
            await GetToken();
        }
        else
        {
            await Deduction(3);
        }
    }

    //设置开始按钮状态
    private void SetStartState(int state)
    {
        // Runs through the dispatcher so the timer task, recognizer callbacks and HTTP
        // continuations can all call it.
        Dispatcher.Invoke(() =>
        {
            switch (state)
            {
                // State 0 is idle: button labeled start, result box disabled.
                case 0:
                    StartLoading.Visibility = Visibility.Collapsed;
                    TbStart.Visibility = Visibility.Visible;
                    BrStart.IsEnabled = true;
                    TbStart.Text = "开始";
                    TbResult.IsEnabled = false;
                    break;

                // State 1 is busy: spinner shown and button disabled until a request finishes.
                case 1:
                    StartLoading.Visibility = Visibility.Visible;
                    TbStart.Visibility = Visibility.Collapsed;
                    BrStart.IsEnabled = false;
                    TbResult.IsEnabled = false;
                    break;

                // State 2 is running: button labeled end and the result box enabled for asking the
                // AI.
                case 2:
                    StartLoading.Visibility = Visibility.Collapsed;
                    TbStart.Visibility = Visibility.Visible;
                    BrStart.IsEnabled = true;
                    TbStart.Text = "结束";
                    TbResult.IsEnabled = true;
                    break;
            }
        });
    }

    //显示错误信息
    private void ShowMsg(string msg)
    {
        Dispatcher.Invoke(() =>
        {
            OftenUtils.ShowToast(msg);
        });
    }

    /// <summary>
    /// Clears the stored credentials so a stale token cannot be reused, and returns the button to
    /// idle.
    /// </summary>
    private void TokenError()
    {
        WrToken = "";
        WrArea = "";
        SetStartState(0);
        ShowMsg("网络异常，服务连接失败！");
    }

    //获取Token
    private async Task GetToken()
    {
        SetStartState(1);//启动动画
        // Same token request as the periodic refresh; the key arrives encrypted and is decrypted
        // before use.
        BaseResponse<DefaultKeyBean> result = await HttpUtils.BaseGetAsync<DefaultKeyBean>(HttpUrl.GetWrToken);
        if (result != null && result.IsSucceed && result.Result != null)
        {
            DefaultKeyBean defaultKeyBean = result.Result;
            if (defaultKeyBean != null)
            {
                WrToken = Encrypt.DecryptStr(defaultKeyBean.Key);
                WrArea = defaultKeyBean.Area;
                InitSuperTranslate();
                // A null recognizer means setup failed; InitSuperTranslate has already reset the
                // button and reported the error.
                if (TranReco == null)
                {
                    return;
                }

                await Deduction(1);
            }
            else
            {
                TokenError();
            }
        }
        else
        {
            TokenError();
        }
    }

    //扣费请求
    private async Task Deduction(int type)
    {
        // Type 3 ends a session: recording and recognition stop before the final charge is sent.
        if (type == 3)
        {
            SetStartState(1);//启动动画
            StopSuperTranslate();
        }

        string json = GetJson(type);
        BaseResponse<string> result = await HttpUtils.BasePost<string>(json, HttpUrl.Deduction);
        if (result != null && result.IsSucceed)
        {
            switch (type)
            {
                // Type 1 starts billing; only its success starts recording and recognition.
                case 1:
                    if (result.Result != null)
                    {
                        BillNumber = result.Result;
                    }

                    StartSuperTranslate();
                    break;

                // Type 2 is a periodic charge; success tells the timer loop to count toward the
                // next charge.
                case 2:
                    IsSuccess = true;
                    break;
            }
        }
        else
        {
            // Any failed request returns the button to idle, whatever the type.
            SetStartState(0);
            if (result != null && result.Message != null)
            {
                // A token error closes the window and publishes an EventMain with MainType 0; a
                // type 2 failure also stops the running session first.
                if (result.Message == Config.TokenError)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        if (type == 2)
                        {
                            StopSuperTranslate();
                        }

                        Close();
                    }));
                    SimpleEventBus.Publish(new EventMain { IsSend = true, MainType = 0 });
                }
                else if (result.Message.Contains(Config.NoPoint))
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        if (type == 2)
                        {
                            StopSuperTranslate();
                        }

                        OftenUtils.GoRechare();
                    }));
                }
            }

            if (type == 1)
            {
                ShowMsg("开始请求失败，请检查网络是否可用！");
            }
            else if (type == 2 && IsStart)
            {
                StopSuperTranslate();
            }
        }
    }

    //扣费请求参数
    private string GetJson(int status)
    {
        // Body holds the answer feature type, the deduction type (1 start, 2 periodic, 3 stop) and
        // the bill number, which is empty before the first successful start.
        JsonObject jsonBean = new()
        {
            { "type", Config.AnswerType },
            { "status", status },
            { "no", BillNumber },
        };
        return jsonBean.ToString();
    }

    #region 超精对听

    /// <summary>
    /// Runs on the UI thread every 8 minutes; a new token is pushed into the live recognizer, while
    /// a failed request ends the session with a type 3 charge.
    /// </summary>
    private async void Token_Timer_Tick(object sender, EventArgs e)
    {
        BaseResponse<DefaultKeyBean> result = await HttpUtils.BaseGetAsync<DefaultKeyBean>(HttpUrl.GetWrToken);
        if (result != null && result.IsSucceed && result.Result != null)
        {
            DefaultKeyBean defaultKeyBean = result.Result;
            if (defaultKeyBean != null)
            {
                WrToken = Encrypt.DecryptStr(defaultKeyBean.Key);
                WrArea = defaultKeyBean.Area;
                if (TranReco != null)
                {
                    TranReco.AuthorizationToken = WrToken;
                }
            }
            else
            {
                TokenError();
                await Deduction(3);
            }
        }
        else
        {
            TokenError();
            await Deduction(3);
        }
    }

    private void StartTimer()
    {
        // A new source per session; StopTimer cancels and releases it.
        TimeCts = new();

        Task.Run(async () =>
        {
            // count is never reset, so the count == 10 branch fires only once, at the tenth tick.
            int count = 0;
            WaitTimes = 0;
            IsSuccess = false;
            while (!TimeCts.Token.IsCancellationRequested)
            {
                count++;
                TimeCount++;
                Dispatcher.Invoke(() =>
                {
                    TbTime.Text = $"{TimeCount}s";
                });

                //满10秒插入或者更新历史记录，扣费
                if (count == 10)
                {
                    await AddHistory();
                    await Deduction(2);
                }
                else if (IsSuccess)
                {
                    WaitTimes++;
                    if (WaitTimes == 9)
                    {
                        WaitTimes = 0;
                        IsSuccess = false;
                        await AddHistory();
                        await Deduction(2);
                    }
                }

                // Cancelling makes this delay throw, which ends the loop task.
                await Task.Delay(1000, TimeCts.Token);
            }
        }, TimeCts.Token);
    }

    private void StopTimer()
    {
        // Cancel stops the loop; the field is nulled so a second stop does nothing.
        TimeCts?.Cancel();
        TimeCts?.Dispose();
        TimeCts = null;
    }

    //初始化超精翻译
    private void InitSuperTranslate()
    {
        try
        {
            // The microphone entry uses the default microphone; any other device choice captures
            // what the system plays.
            bool isInput = deviceName.Equals("麦克风");

            SpeechTranslationConfig config =
                SpeechTranslationConfig.FromAuthorizationToken(WrToken, WrArea);
            config.SpeechRecognitionLanguage = FromKeySuper;
            config.AddTargetLanguage(ToKeySuper);

            AudioConfig audioConfig;//音频配置
            if (isInput)
            {
                audioConfig = AudioConfig.FromDefaultMicrophoneInput();
            }
            else
            {
                // The push stream and the loopback capture both use 16 kHz, 16-bit mono PCM, so
                // captured bytes go to the recognizer unchanged.
                var pushStream = AudioInputStream.CreatePushStream(AudioStreamFormat.GetWaveFormatPCM(16000, 16, 1));
                audioConfig = AudioConfig.FromStreamInput(pushStream);
                recordCapture = new WasapiLoopbackCapture
                {
                    WaveFormat = new WaveFormat(16000, 16, 1)
                };
                recordCapture.DataAvailable += (s, a) =>
                {
                    // Only BytesRecorded bytes are valid in the capture buffer, so just that part
                    // is copied and pushed.
                    byte[] audioCache = new byte[a.BytesRecorded];
                    Buffer.BlockCopy(a.Buffer, 0, audioCache, 0, a.BytesRecorded);
                    pushStream.Write(audioCache);
                };

                // Closing the push stream when capture stops ends the recognizer's input.
                recordCapture.RecordingStopped += (s, a) =>
                {
                    pushStream.Close();
                };
            }

            // Built here but not started; StartSuperTranslate starts recognition after the type 1
            // charge succeeds.
            TranReco = new TranslationRecognizer(config, audioConfig);

            TranReco.Recognizing += Recognizing_Super;
            TranReco.Recognized += Recognized_Super;
        }
        catch (Exception ex)
        {
            TranReco = null;
            SetStartState(0);
            OftenUtils.InsertLog("初始化超精时发生异常", ex.ToString());
            // An error naming the speech runtime library opens the download dialog; other errors
            // are shown as a toast.
            if (ex.Message.Contains("Speech.core.dll"))
            {
                DownloadSystemWindow systemWindow = new();
                systemWindow.ShowDialog();
            }
            else
            {
                OftenUtils.ShowToast(ex.Message);
            }
        }
    }

    //翻译识别中
    private void Recognizing_Super(object sender, TranslationRecognitionEventArgs e)
    {
        var OriginalText = e.Result.Text;
        var TranslateText = e.Result.Translations.LastOrDefault().Value;
        // Stored before the empty check so AddCenterData can save the newest partial text when the
        // session stops.
        CenterOriginalText = OriginalText;
        CenterTranslateText = TranslateText;

        if (string.IsNullOrEmpty(OriginalText) || string.IsNullOrEmpty(TranslateText))
        {
            return;
        }

        // Recognizer events arrive off the UI thread, and AddData changes bound collections, so it
        // runs through the dispatcher.
        Dispatcher.Invoke(new Action(async () =>
        {
            await AddData(OriginalText, TranslateText, false);
        }));
    }

    //翻译识别完毕
    private void Recognized_Super(object sender, TranslationRecognitionEventArgs e)
    {
        var OriginalText = e.Result.Text;
        var TranslateText = e.Result.Translations.LastOrDefault().Value;
        if (string.IsNullOrEmpty(OriginalText) || string.IsNullOrEmpty(TranslateText))
        {
            return;
        }

        Dispatcher.Invoke(new Action(async () =>
        {
            await AddData(OriginalText, TranslateText, true);
            // Cleared after the final result is stored so AddCenterData does not save the phrase a
            // second time.
            CenterOriginalText = "";
            CenterTranslateText = "";
        }));
    }

    //添加数据
    private async Task AddData(string OriginalText, string TranslateText, bool isLast)
    {
        // A partial result for the current id updates its row in place; the first result for an id
        // adds a new row.
        var info = TranslateTextBeans.FirstOrDefault(i => i.Id == TranslationId);
        if (info != null)
        {
            info.OriginalText = OriginalText;
            info.TranslateText = TranslateText;
        }
        else
        {
            TranslateTextBeans.Add(new TranslateTextBean(TranslationId, OriginalText, TranslateText, 14, 14,
                OftenUtils.GetColorBrush(1),
                OftenUtils.GetColorBrush(1),
                true, true));
        }

        // Keeps the newest phrase in view; this code runs on the UI thread, where Invoke runs the
        // delegate at once.
        Dispatcher.Invoke(() =>
        {
            if (LvContent.Items.Count > 0)
            {
                LvContent.ScrollIntoView(LvContent.Items[LvContent.Items.Count - 1]);
            }
        });

        if (isLast)
        {
            // Id of the phrase record, at one-second resolution, stored with the session's
            // CreateTime.
            timeId = DateTime.Now.ToString("yyyyMMddHHmmss");
            TranslationId++;

            await HistoryListManager.Instance.InsertData(timeId, CreateTime,
                OriginalText, TranslateText);

            Dispatcher.Invoke(() =>
            {
                // Only original text of finished phrases goes into TbResult, which is the question
                // text for the AI answer.
                TbResult.AppendText(OriginalText + "\n");
                TbResult.ScrollToEnd();
            });
        }
    }

    //添加未完成的数据
    private async Task AddCenterData()
    {
        // Saves a phrase that never got a final result; both parts must be non-empty.
        if (!string.IsNullOrEmpty(CenterOriginalText) && !string.IsNullOrEmpty(CenterTranslateText))
        {
            timeId = DateTime.Now.ToString("yyyyMMddHHmmss");
            await HistoryListManager.Instance.InsertData(timeId, CreateTime,
                CenterOriginalText, CenterTranslateText);
            CenterOriginalText = "";
            CenterTranslateText = "";
        }
    }

    //添加记录
    private async Task AddHistory()
    {
        var time = $"{TimeCount}s";
        try
        {
            // Updates the session record keyed by CreateTime with the elapsed seconds, the audio
            // file path and a name built from Contants.AnswerSuper and the current time; failures
            // are only logged.
            await HistoryManager.Instance.UpdateData(CreateTime,
                time, DateTime.Now.ToString("yyyyMMddHHmmss"), AudioFilePath, Contants.AnswerSuper + DateTime.Now.ToString("yyyyMMddHHmmss"),
                Config.AnswerType);
        }
        catch (Exception ex)
        {
            OftenUtils.InsertLog("插入历史记录失败", ex.ToString());
        }
    }

    //推动Token计时刷新
    private void StartTokenTimer()
    {
        // DispatcherTimer ticks on the UI thread, so the refresh handler can update UI state
        // directly.
        TokenTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromMinutes(8)
        };
        TokenTimer.Tick += Token_Timer_Tick;
        TokenTimer.Start();
    }

    //关闭Token计时刷新
    private void StopTokenTimer()
    {
        if (TokenTimer != null)
        {
            TokenTimer.Stop();
            TokenTimer.Tick -= Token_Timer_Tick;
            TokenTimer = null;
        }
    }

    //开始翻译
    private async void StartSuperTranslate()
    {
        // Clears the previous session's rows and numbering before any new results arrive.
        TimeCount = 0;
        TranslateTextBeans.Clear();
        TranslationId = 1;
        // Saves the chosen language pair so InitLan restores it next time the window opens.
        await LanRecordsManager.Instance.UpdateData(FromNameSuper, FromKeySuper, ToNameSuper,
            ToKeySuper, "",
            Contants.Super, Config.SuperType);

        CreateTime = DateTime.Now.ToString("yyyyMMddHHmmss");

        // CreateTime in the name keeps one WAV file per session.
        AudioFilePath = Config.AudioFilePath + CreateTime + "_Record.wav";
        if (deviceName.Equals("麦克风"))
        {
            microphoneRecorder = new MicrophoneRecorder(AudioFilePath, 16000, 1);
            microphoneRecorder?.Start();
        }
        else
        {
            audioRecorder = new AudioRecorder(AudioFilePath);
            audioRecorder?.Start();
            // The loopback capture built in InitSuperTranslate starts here; its data feeds the
            // recognizer's push stream.
            recordCapture?.StartRecording();
        }

        StartTimer();
        StartTokenTimer();
        if (TranReco != null)
        {
            await TranReco.StartContinuousRecognitionAsync();
        }

        // Set only after recognition starts, so closing or clicking again triggers the type 3 stop
        // path.
        IsStart = true;
        SetStartState(2);
    }

    //停止翻译
    private async void StopSuperTranslate()
    {
        // Recording stops first so no more audio reaches the recognizer during shutdown.
        if (deviceName.Equals("麦克风"))
        {
            microphoneRecorder?.Stop();
        }
        else
        {
            audioRecorder?.Stop();
            recordCapture?.StopRecording();
            // Dropped so the next start builds a fresh capture in InitSuperTranslate.
            recordCapture = null;
        }

        StopTimer();
        StopTokenTimer();
        if (TranReco != null)
        {
            await TranReco.StopContinuousRecognitionAsync();
        }

        // After recognition stops, any pending partial phrase is saved and the session record gets
        // its final length.
        await AddCenterData();
        await AddHistory();
        IsStart = false;
        SetStartState(0);
    }
    #endregion

    //设置提问词加载
    private void SetDefaultAnswer(bool IsSuccess)
    {
        // The parameter shadows the billing field of the same name; here it only decides whether
        // the failure toast is shown.
        Dispatcher.Invoke(() =>
        {
            AnswerLoading.Visibility = Visibility.Collapsed;
            TbAnswer.Visibility = Visibility.Visible;
            TbAnswer.IsEnabled = true;
            CbShow.IsEnabled = true;
            BdFont.IsEnabled = true;
            if (!IsSuccess)
            {
                OftenUtils.ShowToast("回答失败，请稍候再试", this);
            }
        });
    }

    //智能回答
    private async void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
    {
        // TbResult holds the finished original phrases gathered by AddData; an empty box sends
        // nothing.
        string text = TbResult.Text;
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        AnswerLoading.Visibility = Visibility.Visible;
        TbAnswer.Visibility = Visibility.Collapsed;
        TbAnswer.IsEnabled = false;
        // The box is cleared now and restored only if sending the request throws.
        TbResult.Text = "";
        CbShow.IsEnabled = false;
        BdFont.IsEnabled = false;

        string bodyurl = HttpUrl.NewHttpURL + HttpUrl.AiAnswer;
        string AiRole = Settings.Default.AiRole ?? "";

        // The language names come from the combo selections; role is the saved AI role setting, or
        // empty if none is stored.
        JsonObject jsonBean = new()
        {
            { "txt", text },
            { "trans_language", ToNameSuper },
            { "original_language", FromNameSuper },
            { "role", AiRole },
        };

        var stringContent = new StringContent(jsonBean.ToString(), Encoding.UTF8, "application/json");
        using var request = new HttpRequestMessage(HttpMethod.Post, bodyurl);
        request.Headers.Add("Platform", OftenUtils.GetPlatform());
        string version = SettingTagUtils.GetKeyValue(Config.Version);
        request.Headers.Add("Version", version);
        string token = await OftenUtils.GetTokenAsync();
        request.Headers.Add("Authorization", token);
        request.Content = stringContent;
        using HttpClient _client = new HttpClient();
        HttpResponseMessage response;
        try
        {
            // ResponseHeadersRead returns once headers arrive, so the body can be read line by
            // line as it streams.
            response = await _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
        }
        catch (Exception ex)
        {
            OftenUtils.InsertLog("AI回答发生异常", ex.ToString());
            TbResult.Text = text;
            SetDefaultAnswer(false);
            return;
        }

        using var responseScope = response;
        if (response.IsSuccessStatusCode)
        {
            using var stream = await response.Content.ReadAsStreamAsync();
            using var reader = new StreamReader(stream);
            // A new answer replaces the previous one, and numbering and mode start over.
            AiAnswerBeans.Clear();
            AiAnswerId = 1;
            isOriginal = true;

            try
            {
                while (await reader.ReadLineAsync() is { } json)
                {
                    if (json.StartsWith("data:"))
                    {
                        // Drops the "data:" prefix so the rest parses as JSON; blank lines
                        // deserialize to null and are skipped.
                        json = json.Substring(5, json.Length - 5).Trim();
                    }

                    NewResponse<AiAnswer?>? res = JsonConvert.DeserializeObject<NewResponse<AiAnswer>>(json);
                    if (res != null)
                    {
                        if ((res.Code == 0) && res.Data != null)
                        {
                            AiAnswer aiAnswer = res.Data;
                            var content = aiAnswer.Content;

                            // For chunks "A", "B", "@@", "C", "@@", "D": row 1 is created with
                            // "A", "B" is appended to its original, "@@" switches to translation,
                            // "C" fills the translation, the second "@@" moves on to id 2, and "D"
                            // creates row 2.
                            AiAnswerBean? info = AiAnswerBeans.FirstOrDefault(i => i.Id == AiAnswerId);
                            if (info != null)
                            {
                                if (!string.IsNullOrEmpty(content))
                                {
                                    if (content.Equals("@@"))
                                    {
                                        if (!isOriginal)
                                        {
                                            isOriginal = true;
                                            AiAnswerId++;
                                        }
                                        else
                                        {
                                            isOriginal = false;
                                        }
                                    }
                                    else
                                    {
                                        if (isOriginal)
                                        {
                                            info.OriginalText += content;
                                        }
                                        else
                                        {
                                            info.TranslateText += content;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The first chunk for an id becomes that row's original text, with
                                // the current font size and visibility flags.
                                AiAnswerBeans.Add(new AiAnswerBean(AiAnswerId, content, "", FontSizeI, IsVisibleOriginal, IsVisibleTranslate));
                                isOriginal = true;
                            }
                        }
                        else
                        {
                            // A non-zero code ends reading; the server message is shown if
                            // present.
                            if (!string.IsNullOrEmpty(res.Msg))
                            {
                                OftenUtils.ShowToast(res.Msg);
                            }
                            break;
                        }
                    }
                }

                // Also reached after the stream ends or an error code stops reading.
                SetDefaultAnswer(true);
            }
            catch (Exception ex)
            {
                OftenUtils.InsertLog("AI回答发生异常", ex.ToString());
                SetDefaultAnswer(false);
            }
        }
        else
        {
            // Only the HTTP status is logged; the question text is not restored on this path.
            OftenUtils.InsertLog("AI回答失败", response.StatusCode.ToString());
            SetDefaultAnswer(false);
        }
    }
}
