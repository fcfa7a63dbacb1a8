/*
 * Runs a live speech-translation session. The microphone is recognized and translated with the
 * Speech SDK, the first translation is spoken back through a synthesizer, and both texts are shown
 * on screen. Starting checks login, balance and input devices, fetches and decrypts an
 * authorization token if none is held, and posts a status-1 Deduction request; its success builds
 * the recognizer and synthesizer and starts recognition. While IsStart is true, two background
 * threads show elapsed seconds and post status-2 requests about once a minute, and a
 * DispatcherTimer refreshes the token every eight minutes. Stopping posts status 3, which first
 * ends recognition.
 */
using FentaLia;
using FentaLia.Common;
using FentaLia.Model;
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using FentaLia.Utils;
using Microsoft.CognitiveServices.Speech;
using Microsoft.CognitiveServices.Speech.Audio;
using Microsoft.CognitiveServices.Speech.Translation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.dialog;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;

namespace WpfAppTest.window
{
    /// <summary>
    /// TextToVoice.xaml 的交互逻辑
    /// </summary>
    public partial class TextToVoice : Window
    {
        /// <summary>
        /// WrToken and WrArea hold the decrypted authorization token and the service region. When
        /// either is empty there is no usable token, and StartRecognizeAsync fetches one before
        /// starting.
        /// </summary>
        private string WrToken = "";
        private string WrArea = "";
        /// <summary>
        /// Both SDK objects are created only in InitWrVoice and stay null until the first
        /// successful start; each later start replaces them.
        /// </summary>
        private SpeechSynthesizer SpeechSynthesizer;
        private TranslationRecognizer TranslationRecognizer;
        /// <summary>
        /// IsSuccess is set by a successful status-2 Deduction and tells the InitTimer loop to
        /// count WaitTimes toward the next status-2 post.
        /// </summary>
        private bool IsSuccess;
        private int WaitTimes;
        /// <summary>
        /// IsStart is read by both background timer loops, which exit within about a second after
        /// it turns false.
        /// </summary>
        private bool IsStart;
        /// <summary>
        /// BillNumber is taken from a successful status-1 response and sent as "no" in every later
        /// request body.
        /// </summary>
        private string BillNumber = "";
        /// <summary>
        /// These are the source and target language codes and the synthesis voice name. The combo
        /// box handlers overwrite them, and InitWrVoice reads them when a session starts.
        /// </summary>
        private string fromKeyVoice = "zh-CN";
        private string toKeyVoice = "en";
        private string voiceKey = "en-US-JennyMultilingualNeural";
        private DispatcherTimer TokenTimer;

        public TextToVoice()
        {
            InitializeComponent();
            Closing += Window_Closed;
            // InitLan is async void and returns at its first await, so the language boxes may
            // still be filling when InitTokenTimer runs.
            InitLan();
            InitTokenTimer();
        }

        private async void InitLan()
        {
            cb_or.ItemsSource = OftenUtils.getSuperFromList();
            cb_or.SelectedValuePath = "Value";
            cb_or.DisplayMemberPath = "Name";

            cb_tr.ItemsSource = OftenUtils.getVoiceToList();
            cb_tr.SelectedValuePath = "Value";
            cb_tr.DisplayMemberPath = "Name";

            LanRecordsBean lanRecordsBean = null;
            // The saved language record is read on a worker thread, and execution comes back to
            // the UI thread before the combo boxes are set.
            await Task.Run(() =>
            {
                lanRecordsBean = LanRecordsManager.Instance.GetDataById(Config.LiveType);
                return;
            });
            // When no record is saved for Config.LiveType, the pair falls back to zh-CN as source
            // and en as target.
            if (lanRecordsBean != null)
            {
                fromKeyVoice = lanRecordsBean.FromKey;
                toKeyVoice = lanRecordsBean.ToKey;
            }
            else
            {
                fromKeyVoice = "zh-CN";
                toKeyVoice = "en";
            }
            cb_or.SelectedValue = fromKeyVoice;
            cb_tr.SelectedValue = toKeyVoice;
            // The voice list depends on the target language, so it is rebuilt once toKeyVoice is
            // known.
            SetVoiceList();
        }

        private void SetVoiceList()
        {
            cb_fyr.ItemsSource = OftenUtils.getVoiceList(toKeyVoice);
            cb_fyr.SelectedValuePath = "Value";
            cb_fyr.DisplayMemberPath = "Name";
            // Index 0 picks the first voice for the current target language;
            // cb_fyr_SelectionChanged then copies it into voiceKey.
            cb_fyr.SelectedIndex = 0;
        }

        private void InitTokenTimer()
        {
            TokenTimer = new DispatcherTimer();
            // A fresh token is fetched every 8 minutes, whether or not a session is running.
            TokenTimer.Interval = TimeSpan.FromMinutes(8);
            TokenTimer.Tick += new EventHandler(Token_Timer_Tick);
            // 启动计时器
            TokenTimer.Start();
        }

        private async void Token_Timer_Tick(object sender, EventArgs e)
        {
            BaseResponse<DefaultKeyBean> xz = await HttpUtils.BaseGetAsync<DefaultKeyBean>(HttpUrl.GetWrToken, null, true);//语音管理KeyId
            if (xz != null && xz.IsSucceed)
            {
                if (xz.Result != null)
                {
                    DefaultKeyBean asd = xz.Result;
                    if (asd != null)
                    {
                        WrToken = Encrypt.DecryptStr(asd.Key);
                        WrArea = asd.Area;
                        // A new token is pushed into any existing recognizer and synthesizer so a
                        // running session keeps its authorization. On any failure below, both
                        // fields are cleared, which makes the next start fetch a token again.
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

        private void cb_or_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // cb_or items are cast to LanSuperBean while the other two boxes use CheckBoxItem.
            // Each box's item type must therefore match the list it is filled from, or the cast
            // throws.
            LanSuperBean cb = (LanSuperBean)cb_or.SelectedItem;
            if (cb != null)
            {
                fromKeyVoice = cb.Value;
            }
        }

        /// <summary>
        /// 目标语言
        /// </summary>
        private void cb_tr_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CheckBoxItem cb = (CheckBoxItem)cb_tr.SelectedItem;
            if (cb != null)
            {
                toKeyVoice = cb.Value;
                // Changing the target language rebuilds the voice list, so the selected voice
                // always belongs to the chosen language.
                SetVoiceList();
            }
        }

        private void cb_fyr_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CheckBoxItem cb = (CheckBoxItem)cb_fyr.SelectedItem;
            if (cb != null)
            {
                voiceKey = cb.Value;
            }
        }

        private void InitWrVoice()
        {
            // This must run after WrToken and WrArea are set; it is called only after a successful
            // status-1 Deduction. One target language is added, so each result carries a single
            // translation.
            SpeechTranslationConfig config = SpeechTranslationConfig.FromAuthorizationToken(WrToken, WrArea);
            config.SpeechRecognitionLanguage = fromKeyVoice;// 能识别的语言
            config.AddTargetLanguage(toKeyVoice);
            using (AudioConfig audioConfig = AudioConfig.FromDefaultMicrophoneInput())
            {
                TranslationRecognizer = new TranslationRecognizer(config, audioConfig);
                // 监听识别过程中的中间结果
                TranslationRecognizer.Recognizing += TranslationRecognizer_Recognizing_Super;
                // 监听识别结果
                TranslationRecognizer.Recognized += TranslationRecognizer_Recognized_Super;

                SpeechConfig speechConfig = SpeechConfig.FromAuthorizationToken(WrToken, WrArea);
                // The synthesizer is built without an AudioConfig, so the SDK plays on the default
                // output device, using 16 kHz 16-bit mono PCM and the voice in voiceKey.
                speechConfig.SetSpeechSynthesisOutputFormat(SpeechSynthesisOutputFormat.Raw16Khz16BitMonoPcm);
                speechConfig.SpeechSynthesisVoiceName = voiceKey;
                SpeechSynthesizer = new SpeechSynthesizer(speechConfig);
            }
        }

        // 识别成功
        private async void TranslationRecognizer_Recognized_Super(object sender, TranslationRecognitionEventArgs e)
        {
            // Only the first translation is taken; with the single target added in InitWrVoice, it
            // is the only one.
            string translateS = "";
            foreach (KeyValuePair<string, string> kvp in e.Result.Translations)
            {
                translateS = kvp.Value;
                break;
            }
            if (SpeechSynthesizer != null)
            {
                // Synthesis is awaited before the texts are shown, so the final text reaches the
                // screen only after the sentence has been synthesized.
                await SpeechSynthesizer.SpeakTextAsync(translateS);
            }

            // Recognizer events arrive off the UI thread, so the text boxes are updated through
            // the dispatcher.
            this.Dispatcher.Invoke(() =>
            {
                OriginalText.Text = e.Result.Text;
                TranslateText.Text = translateS;
            });
        }

        /// <summary>
        ///识别过程中的中间结果
        /// </summary>
        private void TranslationRecognizer_Recognizing_Super(object sender, TranslationRecognitionEventArgs e)
        {
            // Partial results overwrite both boxes as they arrive, and the Recognized handler
            // later replaces them with the final result.
            string translateS = "";
            foreach (KeyValuePair<string, string> kvp in e.Result.Translations)
            {
                translateS = kvp.Value;
            }
            this.Dispatcher.Invoke(() =>
            {
                OriginalText.Text = e.Result.Text;
                TranslateText.Text = translateS;
            });
        }

        /// <summary>
        /// Passing true enables the start button and shows its label. Passing false disables it and
        /// shows the gif while a request is pending.
        /// </summary>
        private void SetStartState(bool isStart)
        {
            brStart.IsEnabled = isStart;
            if (isStart)
            {
                gifImage.Visibility = Visibility.Hidden;
                lab.Visibility = Visibility.Visible;
            }
            else
            {
                gifImage.Visibility = Visibility.Visible;
                lab.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The language and voice boxes are disabled during a session because their values are read
        /// only when InitWrVoice builds the SDK objects.
        /// </summary>
        private void SetButtonState(bool state)
        {
            cb_or.IsEnabled = state;
            cb_tr.IsEnabled = state;
            cb_fyr.IsEnabled = state;
        }

        private void SetStartBg(bool isStartB)
        {
            if (isStartB)
            {
                brStart.Background = OftenUtils.GetColorBrush("#EC7A27");
                lab.Content = "结束翻译";
                lab.Foreground = OftenUtils.GetColorBrush("#FFFFFF");
            }
            else
            {
                brStart.Background = OftenUtils.GetColorBrush("#0FE3BD");
                lab.Content = "开始翻译";
                lab.Foreground = OftenUtils.GetColorBrush("#ffffff");
            }
        }

        /// <summary>
        /// Runs once per second while IsStart is true. On the 60th tick a status-2 request is
        /// posted; num is never reset, so that branch fires only once. After a successful status-2
        /// post sets IsSuccess, WaitTimes counts ticks, and at 59 it clears itself and IsSuccess
        /// and posts again. Later posts therefore come roughly 60 seconds after the previous
        /// success. A failed status-2 post stops the session through Deduction.
        /// </summary>
        private void InitTimer()
        {
            int num = 0;
            WaitTimes = 0;
            IsSuccess = false;
            Thread thread = new Thread(async () =>
            {
                while (IsStart)
                {
                    num++;
                    if (num == 60)
                    {
                        //计费
                        await Deduction(GetPostJson(2), false, 2);
                    }
                    else if (IsSuccess)
                    {
                        WaitTimes++;
                        if (WaitTimes == 59)
                        {
                            WaitTimes = 0;
                            IsSuccess = false;
                            //计费
                            await Deduction(GetPostJson(2), false, 2);
                        }
                    }
                    Thread.Sleep(1000);
                }
            });
            thread.Start();
        }

        private void ShowTimer()
        {
            // Counts seconds on a separate thread and writes them to tv_time through the
            // dispatcher. The loop ends when IsStart turns false, and StopRecon resets the label
            // to 0s.
            int num = 0;
            //创建线程
            Thread thread = new Thread(() =>
            {
                while (IsStart)
                {
                    num++;
                    this.Dispatcher.Invoke(() =>
                    {
                        tv_time.Text = num + "s";
                    });
                    Thread.Sleep(1000);
                }
            });
            thread.Start();
        }

        /// <summary>
        /// type selects the flow: 1 starts a session, 2 is the periodic request from InitTimer, and
        /// 3 ends a session. This can run on a timer thread, so UI work goes through
        /// Dispatcher.Invoke.
        /// </summary>
        private async Task Deduction(string json, bool isShowLoading, int type)
        {
            if (isShowLoading)
            {
                this.Dispatcher.Invoke(() =>
                {
                    SetStartState(false);
                });
            }
            // For type 3, recognition is stopped before the request is sent, so the session ends
            // even if the request fails.
            if (type == 3)
            {
                StopRecon();
            }
            BaseResponse<string> baseResponse = await HttpUtils.BasePost<string>(json, HttpUrl.Deduction, true);//扣费、结束或成功
            if (baseResponse != null && baseResponse.IsSucceed)
            {
                if (type == 1)
                {
                    if (baseResponse.Result != null)
                    {
                        BillNumber = baseResponse.Result;
                    }
                    // On status-1 success, the SDK objects are built from the current token and
                    // languages and recognition starts. StartRecon then switches the button to its
                    // running look.
                    InitWrVoice();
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
                if (baseResponse != null)
                {
                    if (baseResponse.Message != null)
                    {
                        // A token-error message closes the window and publishes an EventMain with
                        // IsSend true and MainType 0. A message containing Config.NoPoint opens
                        // the recharge dialog. Both checks run before the type-specific handling
                        // below.
                        if (baseResponse.Message == Config.TokenError)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                Close();
                            });
                            SimpleEventBus.Publish(new EventMain() { IsSend = true, MainType = 0 });
                        }
                        else if (baseResponse.Message.Contains(Config.NoPoint))
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                GoRechare();
                            });
                        }
                    }
                }
                // A failed start re-enables the button with a toast, and a failed periodic request
                // stops the running session.
                if (type == 1)
                {
                    this.Dispatcher.Invoke(() =>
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
            TipsCommonWindow tipsCommonWindow = new TipsCommonWindow(2, "提示", "余额不足，请充值", "立即充值", "", false);
            // ShowDialog blocks until the recharge dialog closes; callers reach it through the
            // dispatcher because Deduction may run off the UI thread.
            tipsCommonWindow.ShowDialog();
        }

        //扣费
        private string GetPostJson(int status)
        {
            // Example: with status 2 after a start that returned bill "B1", the body holds type
            // Config.LiveType, status 2 and no "B1". Before any start, no is empty.
            var jsonObject = new JsonObject { { "type", Config.LiveType }, { "status", status }, { "no", BillNumber } };
            return jsonObject.ToString();
        }

        private async void StartRecon()
        {
            // The chosen source and target languages are saved under Config.LiveType, and InitLan
            // reads them back the next time the window opens.
            await LanRecordsManager.Instance.UpdateData(fromKeyVoice, fromKeyVoice, toKeyVoice, toKeyVoice, "", Contants.Live, Config.LiveType);

            if (TranslationRecognizer != null)
            {
                await TranslationRecognizer.StartContinuousRecognitionAsync();
            }
            // IsStart must be true before the two timers start, because their loops check it first
            // and would otherwise exit at once.
            IsStart = true;

            ShowTimer();
            InitTimer();

            await this.Dispatcher.InvokeAsync(() =>
            {
                SetStartState(true);
                SetStartBg(true);
                SetButtonState(false);
            });
        }

        /// <summary>
        /// 结束识别
        /// </summary>
        private async void StopRecon()
        {
            //结束识别
            if (TranslationRecognizer != null)
            {
                await TranslationRecognizer.StopContinuousRecognitionAsync();
            }
            // Clearing IsStart ends both timer loops and makes the click handlers treat the
            // session as stopped.
            IsStart = false;

            await this.Dispatcher.InvokeAsync(() =>
            {
                SetStartState(true);
                SetStartBg(false);

                SetButtonState(true);
                OriginalText.Text = "";
                TranslateText.Text = "";
                tv_time.Text = "0s";
            });
        }

        private async void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsStart)
            {
                // A running session is ended with a status-3 request before the window closes.
                await Deduction(GetPostJson(3), true, 3);
            }
            Close();
        }

        private async void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsStart)
            {
                await Deduction(GetPostJson(3), true, 3);
                return;
            }
            else
            {
                //检查登录
                if (!await OftenUtils.IsLoginAsync())
                {
                    OftenUtils.ShowToast("请先登录");
                    return;
                }

                // A start is refused unless the user is logged in, OftenUtils.IsHaveMoney(6)
                // passes and at least one input device is listed.
                if (!await OftenUtils.IsHaveMoney(6))
                {
                    OftenUtils.ShowToast("余额不足，请充值");
                    return;
                }

                //检查音频设备
                List<CheckBoxItem> devices = OftenUtils.GetInDeviceList();
                if (devices.Count <= 0)
                {
                    OftenUtils.ShowToast("可使用音频设备为空，请检查麦克风或扬声器");
                    return;
                }
                await StartRecognizeAsync();
            }
        }

        // 启动识别
        private async Task StartRecognizeAsync()
        {
            try
            {
                // A token is fetched only when either field is empty, such as on the first start
                // or after a failed refresh.
                if (string.IsNullOrEmpty(WrToken) || string.IsNullOrEmpty(WrArea))
                {
                    SetStartState(false);
                    BaseResponse<DefaultKeyBean> xz = await HttpUtils.BaseGetAsync<DefaultKeyBean>(HttpUrl.GetWrToken, null, true);//语音管理KeyId
                    if (xz != null && xz.IsSucceed)
                    {
                        if (xz.Result != null)
                        {
                            DefaultKeyBean asd = xz.Result;
                            if (asd != null)
                            {
                                WrToken = Encrypt.DecryptStr(asd.Key);
                                WrArea = asd.Area;

                                await Deduction(GetPostJson(1), true, 1);
                            }
                            else
                            {
                                WrToken = "";
                                WrArea = "";
                                this.Dispatcher.Invoke(() =>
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
                            this.Dispatcher.Invoke(() =>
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
                        this.Dispatcher.Invoke(() =>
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
            catch (Exception ex)
            {
                // Any exception re-enables the start button and is logged. If the message mentions
                // Speech.core.dll, DownloadSystemWindow opens as a modal dialog.
                SetStartState(true);
                OftenUtils.InsertLog("直播翻译开始翻译时发生异常", ex.ToString());
                if (ex.Message.Contains("Speech.core.dll"))
                {
                    new DownloadSystemWindow().ShowDialog();
                }
            }
        }

        /// <summary>
        /// 关闭定时器
        /// </summary>
        private void Window_Closed(object sender, CancelEventArgs e)
        {
            // This handler is attached to Closing. It stops the token timer and clears IsStart so
            // both timer threads exit. Recognition is stopped without awaiting, and no status-3
            // request is sent here.
            if (TokenTimer != null)
            {
                TokenTimer.Stop();
                TokenTimer = null;
            }
            if (IsStart)
            {
                IsStart = false;
                if (TranslationRecognizer != null)
                {
                    _ = TranslationRecognizer.StopContinuousRecognitionAsync();
                }
            }
        }

        private void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left mouse button is not pressed, and the empty catch
                // ignores that.
                DragMove();
            }
            catch { }
        }
    }
}
