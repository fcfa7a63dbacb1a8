/*
 * Runs a live speech-translation session inside a WPF user control and lets the user send the
 * recognized text to a streamed AI answer service. Pressing start checks login, balance and audio
 * devices, fetches and decrypts a speech token, and builds a TranslationRecognizer fed by the
 * default microphone or by WASAPI loopback capture. It then posts a start charge, and the bill
 * number that comes back starts recording, the timers and continuous recognition. Recognizer
 * callbacks fill an observable list and a history store, a one-second loop saves history and posts
 * periodic charges, and a DispatcherTimer refreshes the token. Stopping, a failed charge or a
 * recording error all end the session through StopSuperTranslate and reset the button with
 * SetStartState.
 */
using Microsoft.CognitiveServices.Speech.Audio;
using Microsoft.CognitiveServices.Speech.Translation;
using Microsoft.CognitiveServices.Speech;
using FentaLia.Common;
using FentaLia.Model;
using FentaLia.Properties;
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using FentaLia.Utils;
using FentaLia.window;
using Newtonsoft.Json;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using FentaLia.HttpUtis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.IO;
using System.Net.Http;
using System.Collections.ObjectModel;
using WpfAppTest;
using WpfAppTest.Common;
using WpfAppTest.dialog;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;
using WpfAppTest.Contant;
using FentaLia.dialog;

namespace FentaLia.Control.Interview
{
    /// <summary>
    /// TranslateControl.xaml 的交互逻辑
    /// </summary>
    public partial class TranslateControl : UserControl
    {
        #region 变量
        /// <summary>
        /// True only between the end of StartSuperTranslate and the end of StopSuperTranslate; the
        /// start button and CanClose both branch on it.
        /// </summary>
        private bool IsStart = false;
        private string AudioFilePath;
        private DispatcherTimer TokenTimer;

        /// <summary>
        /// Cancels the one-second billing and timing loop started by StartTimer; StopTimer cancels
        /// and disposes it.
        /// </summary>
        private CancellationTokenSource TimeCts;

        private readonly ObservableCollection<TranslateTextBean> TranslateTextBeans = new();

        /// <summary>
        /// Seconds elapsed in the current session, shown in TbTime and written to history as a
        /// string such as "37s"; StartSuperTranslate resets it to 0.
        /// </summary>
        private int TimeCount = 0;

        /// <summary>
        /// Set by a successful periodic charge (Deduction(2)); while true, StartTimer counts
        /// WaitTimes toward the next charge.
        /// </summary>
        private bool IsSuccess = false;//是否接收到接通文字

        /// <summary>
        /// Ticks since the last successful periodic charge; it reaches 9 and then resets to 0,
        /// which triggers the next charge.
        /// </summary>
        private int WaitTimes = 0;//全双工剩余没有接收到接通文字的时间

        /// <summary>
        /// Recognizer built by InitSuperTranslate; it stays null if that setup threw, and GetToken
        /// then skips the start charge.
        /// </summary>
        private TranslationRecognizer TranReco;

        //默认语言 超精
        private string FromNameSuper = "英语（美国）";
        /// <summary>
        /// Recognition and target language codes; InitLan may overwrite both from the saved record,
        /// and the combo box handlers overwrite all three fields of a side when an item is
        /// selected.
        /// </summary>
        private string FromKeySuper = "en-US";
        /// <summary>
        /// Alternative code for each side, taken from the selected item's ChangeValue; the quick
        /// swap refuses to run if any of the four codes is empty.
        /// </summary>
        private string FromTkeySuper = "en";//全双工需要转换

        private string ToNameSuper = "简体中文";
        private string ToKeySuper = "zh-Hans";
        private string ToTkeySuper = "zh-CN";//全双工需要转换
        /// <summary>
        /// Compared with "麦克风" in several places: that value selects the default microphone and the
        /// input device list, and any other value selects loopback capture of the output device.
        /// </summary>
        private string deviceName = "系统";

        private string showLanName = "原文译文";

        /// <summary>
        /// Returned by the start charge and sent as "no" in every later charge request; it stays
        /// empty until that first response arrives.
        /// </summary>
        private string BillNumber = "";//账单编号

        /// <summary>
        /// 14-digit timestamp set at session start; it keys the session's history rows and names
        /// the recording file.
        /// </summary>
        private string CreateTime = "";//时间编号 返回时间
        private string timeId;

        private AudioRecorder audioRecorder;
        private MicrophoneRecorder microphoneRecorder;
        private WasapiLoopbackCapture recordCapture = null;
        private string WrToken = "";
        private string WrArea = "";
        /// <summary>
        /// Id of the row that the current utterance is written into; partial results overwrite that
        /// row, and a final result moves to the next id.
        /// </summary>
        int TranslationId = 1;

        /// <summary>
        /// Latest partial result that has not yet been finalized, kept so AddCenterData can save it
        /// when the session stops before a final result arrives.
        /// </summary>
        private string CenterOriginalText = "";
        private string CenterTranslateText = "";

        private AiInterview aiInterview;

        /// <summary>
        /// Id of the answer row being filled by the AI stream; each second "@@" marker moves to the
        /// next id.
        /// </summary>
        private int AiAnswerId = 1;
        private readonly ObservableCollection<AiAnswerBean> AiAnswerBeans = new();
        /// <summary>
        /// Whether incoming AI chunks append to the original text (true) or to the translation
        /// (false) of the current answer row.
        /// </summary>
        private bool isOriginal = true;
        private bool IsVisibleOriginal = true;
        private bool IsVisibleTranslate = true;
        /// <summary>
        /// Font size for AI answer rows; it cycles 14, 16, 18 and new rows take the current value.
        /// </summary>
        private int FontSizeI = 14;
        #endregion

        /// <summary>
        /// Binds both lists before anything can add to them, shows the idle button state, then
        /// fills the combo boxes. Setting defaults here raises their SelectionChanged handlers.
        /// InitLan is async void, so the languages are filled in after the constructor has
        /// returned.
        /// </summary>
        public TranslateControl(AiInterview aiInterview)
        {
            InitializeComponent();
            this.aiInterview = aiInterview;
            LvContent.ItemsSource = TranslateTextBeans;
            LvAiContent.ItemsSource = AiAnswerBeans;
            SetStartState(0);
            InitMeetMode();
            InitDevice();
            InitShowLan();
            InitLan();
        }

        /// <summary>
        /// Returns false while a session is running, so the host can refuse to close mid-session.
        /// </summary>
        public bool CanClose()
        {
            return !IsStart;
        }


        /// <summary>
        /// 设置设备 扬声器或者麦克风
        /// </summary>
        private void InitDevice()
        {
            // Each combo box uses CheckBoxItem-style entries: Value is the stored selection and
            // Name is the display text. Selecting by value here raises CbSouce_SelectionChanged.
            CbSouce.ItemsSource = OftenUtils.getVoiceList();
            CbSouce.SelectedValuePath = "Value";
            CbSouce.DisplayMemberPath = "Name";
            CbSouce.SelectedValue = deviceName;
        }

        /// <summary>
        /// 设置要显示的语言
        /// </summary>
        private void InitShowLan()
        {
            CbShow.ItemsSource = OftenUtils.getShowLan();
            CbShow.SelectedValuePath = "Value";
            CbShow.DisplayMemberPath = "Name";
            CbShow.SelectedValue = showLanName;
        }

        /// <summary>
        /// 设置会议模式
        /// </summary>
        private void InitMeetMode()
        {
            CbModel.ItemsSource = OftenUtils.getAiMeetModel();
            CbModel.SelectedValuePath = "Value";
            CbModel.DisplayMemberPath = "Name";
            setDefault();
        }
        /// <summary>
        /// Selecting this value raises CbModel_SelectionChanged; only the other mode ("普通模式") hides
        /// the AI view there.
        /// </summary>
        public void setDefault()
        {
            CbModel.SelectedValue = "同传模式";
        }
        /// <summary>
        /// Reads the saved language pair on a background thread so the database call does not block
        /// the UI. The assignments after the await run once the read completes and set the combo
        /// box items.
        /// </summary>
        private async void InitLan()
        {
            LanRecordsBean? lanRecordsBean = null;
            //获取数据
            await Task.Run(() =>
            {
                lanRecordsBean = LanRecordsManager.Instance.GetDataById(Config.SuperType);//获取超精数据
            });

            CbSouceLan.ItemsSource = OftenUtils.getSuperFromList();
            CbSouceLan.SelectedValuePath = "Value";
            CbSouceLan.DisplayMemberPath = "Name";

            CbTargetLan.ItemsSource = OftenUtils.getSuperToList();
            CbTargetLan.SelectedValuePath = "Value";
            CbTargetLan.DisplayMemberPath = "Name";

            // A saved record overrides only the two main codes; the names and alternative codes
            // are filled in afterwards by the SelectionChanged handlers, but only if the saved
            // value matches an item in the list.
            if (lanRecordsBean != null)
            {
                FromKeySuper = lanRecordsBean.FromKey;
                ToKeySuper = lanRecordsBean.ToKey;
            }

            // Setting SelectedValue raises CbSouceLan_SelectionChanged and
            // CbTargetLan_SelectionChanged, which load the display name and alternative code of
            // the matching item.
            CbSouceLan.SelectedValue = FromKeySuper;
            CbTargetLan.SelectedValue = ToKeySuper;
        }

        private void CbSouce_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CbSouce.SelectedItem is CheckBoxItem selectedItem)
            {
                deviceName = selectedItem.Value;
            }
        }

        /// <summary>
        /// 切换超精源语言与译文语言
        /// </summary>
        private void IgChange_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // All four codes must be non-empty; otherwise a toast is shown and nothing changes.
            if (string.IsNullOrEmpty(FromKeySuper) || string.IsNullOrEmpty(FromTkeySuper) || string.IsNullOrEmpty(ToKeySuper) || string.IsNullOrEmpty(ToTkeySuper))
            {
                OftenUtils.ShowToast("暂不支持该语言的快捷切换，请手动切换");
                return;
            }
            string tempKey = FromKeySuper;
            string tempTkey = FromTkeySuper;
            string tempToKey = ToKeySuper;
            string tempToTkey = ToTkeySuper;

            // Each side takes its values from the other side's saved pair. The SelectedValue
            // assignments below then raise the SelectionChanged handlers, and if an item matches,
            // those handlers rewrite all three fields of that side from the item.
            FromKeySuper = tempToTkey;
            FromTkeySuper = tempToKey;

            ToKeySuper = tempTkey;
            ToTkeySuper = tempKey;

            CbSouceLan.SelectedValue = FromKeySuper;
            CbTargetLan.SelectedValue = ToKeySuper;
        }

        /// <summary>
        /// 选择原音
        /// </summary>
        private void CbSouceLan_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CbSouceLan.SelectedItem is LanSuperBean selectedItem)
            {
                FromNameSuper = selectedItem.Name;
                FromKeySuper = selectedItem.Value;
                FromTkeySuper = selectedItem.ChangeValue;
            }
        }

        /// <summary>
        /// 选择要显示的语言
        /// </summary>
        private void CbShow_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CbShow.SelectedItem is CheckBoxItem selectedItem)
            {
                showLanName = selectedItem.Value;
                SetDefaultShow();
            }
        }

        /// <summary>
        /// 设置要显示的语言
        /// </summary>
        private void SetDefaultShow()
        {
            // Any value other than these three leaves both flags as they were, but the loop below
            // still reapplies them to every existing row.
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

            // Rows added later take the flags when they are created in
            // Border_MouseLeftButtonDown_1, so only rows that already exist need this update.
            foreach (AiAnswerBean item in AiAnswerBeans)
            {
                item.IsVisibleTranslate = IsVisibleTranslate;
                item.IsVisibleOriginal = IsVisibleOriginal;
            }
        }


        /// <summary>
        /// 放大缩小字体
        /// </summary>
        private void Border_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            // Cycles 14 → 16 → 18 → 14; any other value also goes back to 14. Only the AI answer
            // rows are resized.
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

            foreach (AiAnswerBean item in AiAnswerBeans)
            {
                item.FontSize = FontSizeI;
            }
        }

        /// <summary>
        /// 切换翻译后的语言
        /// </summary>
        private void CbTargetLan_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CbTargetLan.SelectedItem is LanSuperBean selectedItem)
            {
                ToNameSuper = selectedItem.Name;
                ToKeySuper = selectedItem.Value;
                ToTkeySuper = selectedItem.ChangeValue;
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            new AiRoleWindow().ShowDialog();
        }


        /// <summary>
        /// One button both starts and stops a session, depending on IsStart. Login is checked first
        /// in both cases. Starting also needs the balance check, a non-empty device list for the
        /// chosen source, and then GetToken, which runs the rest of the start sequence.
        /// </summary>
        private async void brStart_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bool isLogin = await OftenUtils.IsLoginAsync();
            if (!isLogin)
            {
                ShowMsg("请先登录");
                return;
            }

            if (!IsStart)
            {
                bool result = await OftenUtils.IsHaveMoney(4);
                if (!result)
                {
                    ShowMsg("余额不足，请充值");
                    return;
                }

                List<CheckBoxItem> inDevices;

                // The device list checked matches the capture path that InitSuperTranslate will
                // use: input devices for the microphone, output devices for loopback capture.
                if (deviceName.Equals("麦克风"))
                {
                    inDevices = OftenUtils.GetInDeviceList();
                }
                else
                {
                    inDevices = OftenUtils.GetOutDeviceList();
                }

                if (inDevices.Count <= 0)
                {
                    ShowMsg("可使用音频设备为空，请检查麦克风或扬声器");
                    return;
                }

                await GetToken();
            }
            else
            {
                // A type-3 charge stops the session first and then posts the end charge.
                await Deduction(3);
            }
        }

        /// <summary>
        /// 设置开始按钮状态
        /// </summary>
        /// <param name="state">0 为开始状态 1为加载中状态 2为结束状态</param>
        private void SetStartState(int state)
        {
            // Invoked on the dispatcher because this is called from the timer loop and from
            // network continuations as well as from UI events. State 1 disables the button so it
            // cannot be clicked again while a request is in flight.
            base.Dispatcher.Invoke(delegate
            {
                switch (state)
                {
                    case 0:
                        StartLoading.Visibility = Visibility.Hidden;
                        TbStart.Visibility = Visibility.Visible;
                        BrStart.IsEnabled = true;
                        TbStart.Text = "开始";
                        BrStart.Background = OftenUtils.GetColorBrush("#7FEEF8F6");
                        TbResult.IsEnabled = false;
                        SetCbState(true);
                        break;
                    case 1:
                        StartLoading.Visibility = Visibility.Visible;
                        TbStart.Visibility = Visibility.Hidden;
                        BrStart.IsEnabled = false;
                        TbResult.IsEnabled = false;
                        SetCbState(false);
                        break;
                    case 2:
                        StartLoading.Visibility = Visibility.Hidden;
                        TbStart.Visibility = Visibility.Visible;
                        BrStart.IsEnabled = true;
                        TbStart.Text = "结束";
                        BrStart.Background = OftenUtils.GetColorBrush("#7FEC7A27");
                        TbResult.IsEnabled = true;
                        SetCbState(false);
                        break;
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// 设置头部是否可用
        /// </summary>
        /// <param name="isEnabled"></param>
        private void SetCbState(bool isEnabled)
        {
            CbModel.IsEnabled = isEnabled;
            CbSouce.IsEnabled = isEnabled;
            CbSouceLan.IsEnabled = isEnabled;
            CbTargetLan.IsEnabled = isEnabled;

        }
        /// <summary>
        /// 弹出提示
        /// </summary>
        /// <param name="msg"></param>
        private void ShowMsg(string msg)
        {
            // Marshalled to the UI thread because callers include the recording error handlers and
            // background continuations.
            base.Dispatcher.Invoke(delegate
            {
                OftenUtils.ShowToast(msg);
            });
        }

        /// <summary>
        /// token获取失败 重置界面状态
        /// </summary>
        private void TokenError()
        {
            // Clearing the token and region means a later InitSuperTranslate cannot reuse stale
            // values.
            WrToken = "";
            WrArea = "";
            SetStartState(0);
            ShowMsg("网络异常，服务连接失败！");
        }

        /// <summary>
        /// 获取同传token
        /// </summary>
        private async Task GetToken()
        {
            // The button shows the loading state while the token is fetched. On success it stays
            // in that state until StartSuperTranslate sets state 2, or until a failed charge sets
            // state 0.
            SetStartState(1);
            var result = await HttpUtils.BaseGetAsync<DefaultKeyBean>(HttpUrl.GetWrToken, null, true, 30);

            if (result != null && result.IsSucceed && result.Result != null)
            {
                DefaultKeyBean? resultBean = result.Result;

                if (resultBean != null)
                {
                    WrToken = Encrypt.DecryptStr(resultBean.Key);
                    WrArea = resultBean.Area;

                    // The start charge is posted only if a recognizer was built. If setup threw,
                    // InitSuperTranslate has already reset the button and shown the error.
                    InitSuperTranslate();
                    if (TranReco != null)
                    {
                        await Deduction(1);
                    }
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

        /// <summary>
        /// 扣取费用
        /// </summary>
        /// <param name="type">1开始2进行中3结束</param>
        public async Task Deduction(int type)
        {
            // For an end charge, the session is torn down before the request, so recording and
            // recognition stop even if the request fails.
            if (type == 3)
            {
                SetStartState(1);
                StopSuperTranslate();
            }

            var result = await HttpUtils.BasePost<string>(GetJson(type), HttpUrl.Deduction, true, 30);

            // A successful end charge (type 3) matches no case and simply returns;
            // StopSuperTranslate has already reset the UI.
            if (result != null && result.IsSucceed)
            {
                switch (type)
                {
                    case 1://开始请求  存储账单编号  开始超精
                        if (result.Result != null)
                        {
                            BillNumber = result.Result;
                        }
                        StartSuperTranslate();
                        break;
                    case 2://发送请求成功 重置计数器
                        // Lets the StartTimer loop count toward the next periodic charge; if a
                        // periodic charge fails, IsSuccess is never set again and the periodic
                        // charges stop.
                        IsSuccess = true;
                        break;
                }
                return;
            }

            // Every failed charge resets the button to idle, whatever its type.
            SetStartState(0);

            if (result != null && result.Message != null)
            {
                // On a session-token failure the host window is closed and an EventMain is
                // published. A running session is stopped only for a periodic charge. IsStart is
                // cleared here, so the check for type 2 below does not stop it a second time.
                if (result.Message == Config.TokenError)
                {
                    if (type == 2)
                    {
                        StopSuperTranslate();
                        IsStart = false;
                    }
                    Dispatcher.Invoke(() => aiInterview?.Close());
                    SimpleEventBus.Publish(new EventMain() { IsSend = true, MainType = 0 });
                }
                else if (result.Message.Contains(Config.NoPoint))
                {
                    // Runs on the UI thread because OftenUtils.GoRechare is called from a charge
                    // that may have started on the timer's thread.
                    Dispatcher.Invoke(() =>
                    {
                        if (type == 2)
                        {
                            StopSuperTranslate();
                            IsStart = false;
                        }
                        OftenUtils.GoRechare();
                    });
                }
            }

            if (type == 1)
            {
                ShowMsg("开始请求失败，请检查网络是否可用！");
            }
            else if (type == 2)
            {
                // A periodic charge that failed for any other reason ends the running session.
                if (IsStart)
                {
                    StopSuperTranslate();
                }
            }
        }

        /// <summary>
        /// 获取请求json
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        private string GetJson(int status)
        {
            // Example body for a periodic charge: type set to Config.AnswerType, status 2, and no
            // set to the bill number from the start charge. Before the start charge returns, "no"
            // is the empty string.
            JsonObject json = new()
            {
                { "type",Config.AnswerType},
                { "status", status },
                { "no", BillNumber }
            };

            return json.ToString();
        }


        /// <summary>
        /// 初始化超精
        /// </summary>
        private void InitSuperTranslate()
        {
            try
            {
                // A recognizer created from a token must also be given the region; GetToken and
                // the refresh timer supply both.
                bool isInDevice = deviceName.Equals("麦克风");

                var translationConfig = SpeechTranslationConfig.FromAuthorizationToken(WrToken, WrArea);
                translationConfig.SpeechRecognitionLanguage = FromKeySuper;
                translationConfig.AddTargetLanguage(ToKeySuper);

                AudioConfig audioConfig;

                if (isInDevice)
                {
                    audioConfig = AudioConfig.FromDefaultMicrophoneInput();
                }
                else
                {
                    // The push stream and the loopback capture share one format, 16000 Hz, 16-bit,
                    // mono, so the bytes written match what the recognizer expects.
                    var pushStream = AudioInputStream.CreatePushStream(AudioStreamFormat.GetWaveFormatPCM(16000, 16, 1));
                    audioConfig = AudioConfig.FromStreamInput(pushStream);

                    recordCapture = new()
                    {
                        WaveFormat = new WaveFormat(16000, 16, 1)
                    };
                    recordCapture.DataAvailable += (s, a) =>
                    {
                        // Copies only BytesRecorded bytes; the capture buffer can be longer than
                        // the valid data.
                        var data = new byte[a.BytesRecorded];
                        Buffer.BlockCopy(a.Buffer, 0, data, 0, a.BytesRecorded);

                        pushStream.Write(data);
                    };
                    // Closing the push stream when capture stops ends the recognizer's stream
                    // input.
                    recordCapture.RecordingStopped += (s, a) =>
                    {
                        pushStream.Close();
                    };
                }

                // The event handlers are attached before StartSuperTranslate begins continuous
                // recognition, so no early results are lost.
                TranReco = new TranslationRecognizer(translationConfig, audioConfig);

                TranReco.Recognizing += Recognizing_Super;
                TranReco.Recognized += Recognized_Super;
            }
            catch (Exception ex)
            {
                // Leaving TranReco null makes GetToken skip the start charge, so no bill is opened
                // for a session that never started.
                SetStartState(0);
                TranReco = null;
                OftenUtils.InsertLog("初始化超精时发生异常", ex.ToString());
                // A message that names the speech native library opens the download window; any
                // other error is shown as a toast.
                if (ex.Message.Contains("Speech.core.dll"))
                {
                    new DownloadSystemWindow().ShowDialog();
                }
                else
                {
                    OftenUtils.ShowToast(ex.Message);
                }
            }
        }

        /// <summary>
        /// 超精实时回调
        /// </summary>
        private void Recognizing_Super(object sender, TranslationRecognitionEventArgs e)
        {
            // Only one target language is added, so the last translation is that language. If
            // there is none, LastOrDefault returns a default pair whose Value is null, and the
            // empty check below catches it.
            string OriginalText = e.Result.Text;
            string TranslateText = e.Result.Translations.LastOrDefault().Value;

            // Stored before the empty check, so an empty partial also clears the pending text that
            // AddCenterData would save.
            CenterOriginalText = OriginalText;
            CenterTranslateText = TranslateText;

            if (string.IsNullOrEmpty(OriginalText) || string.IsNullOrEmpty(TranslateText))
            {
                return;
            }

            // The SDK raises these events off the UI thread, and TranslateTextBeans is bound to
            // LvContent, so the update is dispatched.
            base.Dispatcher.Invoke(async delegate
            {
                await AddData(OriginalText, TranslateText, false);
            });
        }

        /// <summary>
        /// 超精实时回调 最后一条最终的
        /// </summary>
        private void Recognized_Super(object sender, TranslationRecognitionEventArgs e)
        {
            string OriginalText = e.Result.Text;
            string TranslateText = e.Result.Translations.LastOrDefault().Value;

            if (string.IsNullOrEmpty(OriginalText) || string.IsNullOrEmpty(TranslateText))
            {
                return;
            }

            // After the final result is written, the pending partial is cleared so AddCenterData
            // does not save the same utterance twice.
            base.Dispatcher.Invoke(async delegate
            {
                await AddData(OriginalText, TranslateText, true);
                CenterOriginalText = "";
                CenterTranslateText = "";
            });
        }

        /// <summary>
        /// 添加数据
        /// </summary>
        /// <param name="OriginalText"></param>
        /// <param name="TranslateText"></param>
        private async Task AddData(string OriginalText, string TranslateText, bool isLast)
        {
            // Partial results for one utterance keep updating the row with the current
            // TranslationId; only a final result (isLast) moves the id on, so the next partial
            // creates a new row. Example: partials "he", "hello", then final "hello." all use row
            // 1, and the next utterance starts row 2.
            var translateTextBean = TranslateTextBeans.FirstOrDefault(i => i.Id == TranslationId);

            if (translateTextBean != null)
            {
                translateTextBean.OriginalText = OriginalText;
                translateTextBean.TranslateText = TranslateText;
            }
            else
            {
                TranslateTextBeans.Add(new TranslateTextBean(TranslationId, OriginalText, TranslateText, 14, 14, OftenUtils.GetColorBrush(1), OftenUtils.GetColorBrush(1), true, true));
            }

            Dispatcher.Invoke(() =>
            {
                //滚动到最后一项
                if (LvContent.Items.Count > 0)
                {
                    LvContent.ScrollIntoView(LvContent.Items[LvContent.Items.Count - 1]);
                }
            });

            if (isLast)
            {
                // Each final utterance gets its own history row under the session's CreateTime.
                // Its 14-digit timeId has one-second resolution.
                timeId = DateTime.Now.ToString("yyyyMMddHHmmss");
                TranslationId++;

                await HistoryListManager.Instance.InsertData(timeId, CreateTime, OriginalText, TranslateText);

                Dispatcher.Invoke(() =>
                {
                    // Final original text is appended to TbResult, which
                    // Border_MouseLeftButtonDown_1 sends as the question to the AI service.
                    TbResult.AppendText(OriginalText + "\n");
                    TbResult.ScrollToEnd();
                });
            }
        }

        /// <summary>
        /// 超精最后可能会有未回调剩余数据
        /// </summary>
        private async Task AddCenterData()
        {
            // Saves the last partial only when both texts are present, then clears them so a later
            // stop cannot save it again.
            if (!string.IsNullOrEmpty(CenterOriginalText) && !string.IsNullOrEmpty(CenterTranslateText))
            {
                timeId = DateTime.Now.ToString("yyyyMMddHHmmss");
                await HistoryListManager.Instance.InsertData(timeId, CreateTime, CenterOriginalText, CenterTranslateText);
                CenterOriginalText = "";
                CenterTranslateText = "";
            }
        }

        /// <summary>
        /// 插入数据到历史记录
        /// </summary>
        private async Task AddHistory()
        {
            // Called every billing cycle and once more at stop, so the session record's duration
            // tracks TimeCount as it grows.
            string Time = TimeCount + "s";
            try
            {
                await HistoryManager.Instance.UpdateData(CreateTime, Time, DateTime.Now.ToString("yyyyMMddHHmmss"), AudioFilePath, Contants.AnswerSuper + "(同传)" + DateTime.Now.ToString("yyyyMMddHHmmss"), Config.AnswerType);
            }
            catch (Exception e2)
            {
                OftenUtils.InsertLog("插入历史记录失败", e2.ToString());
            }
        }

        /// <summary>
        /// 开始token刷新计时器 8分钟刷新
        /// </summary>
        private void StartTokenTimer()
        {
            // Refreshes the recognizer token every 8 minutes while the session runs. The timer is
            // a DispatcherTimer, so Tick runs on the UI thread.
            TokenTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMinutes(8)
            };
            TokenTimer.Tick += Token_Timer_Tick;
            TokenTimer.Start();
        }

        /// <summary>
        /// 停止token刷新计时器
        /// </summary>
        private void StopTokenTimer()
        {
            if (TokenTimer != null)
            {
                TokenTimer.Stop();
                // Detaching the handler and clearing the field lets StartTokenTimer create a fresh
                // timer for the next session.
                TokenTimer.Tick -= Token_Timer_Tick;
                TokenTimer = null;
            }
        }

        /// <summary>
        /// token刷新
        /// </summary>
        private async void Token_Timer_Tick(object sender, EventArgs e)
        {
            var result = await HttpUtils.BaseGetAsync<DefaultKeyBean>(HttpUrl.GetWrToken, null, true, 30);
            if (result != null && result.IsSucceed && result.Result != null)
            {
                DefaultKeyBean? resultBean = result.Result;
                if (resultBean != null)
                {
                    WrToken = Encrypt.DecryptStr(resultBean.Key);
                    WrArea = resultBean.Area;

                    if (TranReco != null)
                    {
                        // The new token is assigned to the running recognizer in place, so
                        // recognition continues without a restart.
                        TranReco.AuthorizationToken = WrToken;
                    }
                }
                else
                {
                    // If the refresh fails, the UI is reset and the session is ended with an end
                    // charge.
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

        /// <summary>
        /// 开始同传计时器-计时
        /// </summary>
        private void StartTimer()
        {
            // Runs a one-second loop off the UI thread. When TimeCts is cancelled, the Task.Delay
            // call throws and the loop ends.
            TimeCts = new CancellationTokenSource();
            _ = Task.Run(async () =>
            {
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

                    // count is never reset, so this branch fires only on the 10th tick. Later
                    // charges come from the IsSuccess branch. Trace: charge at tick 10; if it
                    // succeeds, WaitTimes counts ticks 11–19 and reaches 9 at tick 19; that
                    // charge, if it succeeds, leads to the next at tick 28, and so on every 9
                    // ticks.
                    if (count == 10)
                    {
                        // History is saved before each charge, so the stored duration is up to
                        // date even if the charge fails and stops the session.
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

                    await Task.Delay(1000, TimeCts.Token);
                }
            }, TimeCts.Token);
        }

        /// <summary>
        /// 停止同传计时器
        /// </summary>
        private void StopTimer()
        {
            TimeCts?.Cancel();
            TimeCts?.Dispose();
        }

        /// <summary>
        /// Runs on a recording error: stops the session on the UI thread, posts the end charge
        /// directly without Deduction's failure handling, and then resets the button.
        /// </summary>
        private async void AudioError()
        {
            Dispatcher.Invoke(() => StopSuperTranslate());
            await HttpUtils.BasePost<string>(GetJson(3), HttpUrl.Deduction, true, 30);
            SetStartState(0);
        }


        /// <summary>
        /// 开始超精同传
        /// </summary>
        private async void StartSuperTranslate()
        {
            // Clears the previous session's rows and ids, then stores the chosen language pair so
            // InitLan can restore it next time.
            TimeCount = 0;
            TranslateTextBeans.Clear();
            TranslationId = 1;
            //存储语言选择
            await LanRecordsManager.Instance.UpdateData(FromNameSuper, FromKeySuper, ToNameSuper, ToKeySuper, "", Contants.Super, Config.SuperType);

            CreateTime = DateTime.Now.ToString("yyyyMMddHHmmss");
            // The recording file is named with the session timestamp, e.g. Config.AudioFilePath +
            // the 14-digit CreateTime + "_Record.wav".
            AudioFilePath = Config.AudioFilePath + CreateTime + "_Record.wav";
            if (deviceName.Equals("麦克风"))
            {
                // In microphone mode, one recorder writes the file while the recognizer reads the
                // default microphone on its own.
                microphoneRecorder = new MicrophoneRecorder(AudioFilePath, 16000, 1);
                microphoneRecorder.RecordingError += (s, ex) =>
                {
                    ShowMsg("录音出现错误：" + ex.Message);
                    AudioError();
                };
                microphoneRecorder?.Start();
            }
            else
            {
                // In loopback mode, audioRecorder writes the file, and recordCapture feeds the
                // push stream built in InitSuperTranslate.
                audioRecorder = new AudioRecorder(AudioFilePath);
                audioRecorder.RecordingError += (s, ex) =>
                {
                    ShowMsg("录音出现错误：" + ex.Message);
                    AudioError();
                };
                audioRecorder?.Start();
                recordCapture?.StartRecording();
            }

            StartTimer();
            StartTokenTimer();

            if (TranReco != null)
            {
                await TranReco.StartContinuousRecognitionAsync();
            }

            // IsStart and the "end" button state are set only after recognition has started, so
            // the button cannot stop a session that is half started.
            IsStart = true;
            SetStartState(2);
        }

        /// <summary>
        /// 停止超精同传
        /// </summary>
        private async void StopSuperTranslate()
        {
            // The same deviceName test as at start picks which recorder to stop. recordCapture is
            // set to null so InitSuperTranslate builds a new capture for the next session.
            if (deviceName.Equals("麦克风"))
            {
                microphoneRecorder?.Stop();
            }
            else
            {
                audioRecorder?.Stop();
                recordCapture?.StopRecording();
                recordCapture = null;
            }


            StopTimer();
            StopTokenTimer();

            // Recognition stops before AddCenterData, so any partial still held in the Center
            // fields is saved. History is then written with the final TimeCount.
            if (TranReco != null)
            {
                await TranReco.StopContinuousRecognitionAsync();
            }
            await AddCenterData();

            await AddHistory();

            IsStart = false;
            SetStartState(0);
        }

        /// <summary>
        /// 会议模式 切换 普通模式将AI助教影藏
        /// </summary>
        private void CbModel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CbModel.SelectedItem is CheckBoxItem selectedItem)
            {
                // This local hides the field of the same name and leaves the displayed-language
                // setting unchanged. Only "普通模式" calls SetView(false); no selection here calls
                // SetView(true).
                string showLanName = selectedItem.Value.ToString();
                if (showLanName.Equals("普通模式"))
                {
                    aiInterview?.SetView(false);
                }
            }
        }

        /// <summary>
        /// Restores the answer controls that Border_MouseLeftButtonDown_1 disabled; a failure also
        /// shows a toast.
        /// </summary>
        private void SetDefaultAnswer(bool IsSuccess)
        {
            base.Dispatcher.Invoke(delegate
            {
                AnswerLoading.Visibility = Visibility.Hidden;
                TbAnswer.Visibility = Visibility.Visible;
                TbAnswer.IsEnabled = true;
                CbShow.IsEnabled = true;
                BdFont.IsEnabled = true;
                if (!IsSuccess)
                {
                    OftenUtils.ShowToast("回答失败，请稍候再试");
                }
            });
        }

        /// <summary>
        /// 发送textbox框数据 AI回答
        /// </summary>
        private async void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // The question is the text gathered in TbResult from final recognition results plus
            // any user edits; an empty box sends nothing.
            string question = TbResult.Text;
            if (string.IsNullOrEmpty(question))
            {
                return;
            }

            AnswerLoading.Visibility = Visibility.Visible;
            TbAnswer.Visibility = Visibility.Hidden;
            TbAnswer.IsEnabled = false;
            TbResult.Text = "";
            CbShow.IsEnabled = false;
            BdFont.IsEnabled = false;

            string appUrl = HttpUrl.NewHttpURL + HttpUrl.AiAnswer;

            // The body carries the question, the display names of both languages and the AI role
            // from settings, which falls back to an empty string.
            var role = Settings.Default.AiRole ?? "";

            var content = new StringContent(new JsonObject()
            {
                {"txt",question},
                {"trans_language",ToNameSuper},
                {"original_language",FromNameSuper},
                {"role",role}
            }.ToString(), Encoding.UTF8, "application/json");

            // 创建HTTP请求

            using HttpRequestMessage request = new(HttpMethod.Post, appUrl)
            {
                Content = content
            };

            try
            {
                request.Headers.Add("Platform", OftenUtils.GetPlatform());
                string version = SettingTagUtils.GetKeyValue(Config.Version);
                request.Headers.Add("Version", version);
                string token = await OftenUtils.GetTokenAsync();
                request.Headers.Add("Authorization", token);

                // 发送请求并处理响应
                using HttpClient _client = new();
                // ResponseHeadersRead lets the body be read line by line as the server streams it,
                // instead of being buffered whole.
                using var response = await _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
                if (response.IsSuccessStatusCode)
                {
                    using Stream stream = await response.Content.ReadAsStreamAsync();
                    using StreamReader reader = new(stream);
                    // Earlier answers are cleared only after a successful status code, so a failed
                    // request leaves them on screen.
                    AiAnswerBeans.Clear();
                    AiAnswerId = 1;
                    isOriginal = true;
                    try
                    {
                        while (await reader.ReadLineAsync() is { } cb)
                        {
                            // Server-sent-event lines start with "data:"; the prefix is cut and
                            // the rest is trimmed before JSON parsing.
                            if (cb.StartsWith("data:"))
                            {
                                string dt = cb;
                                cb = dt[5..].Trim();
                            }

                            NewResponse<AiAnswer>? newResponse = JsonConvert.DeserializeObject<NewResponse<AiAnswer>>(cb);
                            if (newResponse != null)
                            {
                                // Any code other than 0, or missing data, ends the stream after
                                // showing the message. SetDefaultAnswer(true) still runs after the
                                // loop.
                                if (newResponse.Code == 0 && newResponse.Data != null)
                                {
                                    AiAnswer aiAnswer = newResponse.Data;
                                    // Chunks build rows by marker. Example: "Hi", " there", "@@",
                                    // "Salut", "@@", "Next" gives row 1 with original "Hi there"
                                    // and translation "Salut", then row 2 with original "Next".
                                    // The first "@@" switches to the translation; the second moves
                                    // to a new row.
                                    var answerBean = AiAnswerBeans.FirstOrDefault(i => i.Id == AiAnswerId);
                                    if (answerBean != null)
                                    {
                                        if (!string.IsNullOrEmpty(aiAnswer.Content))
                                        {
                                            if (aiAnswer.Content.Equals("@@"))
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
                                                    answerBean.OriginalText += aiAnswer.Content;
                                                }
                                                else
                                                {
                                                    answerBean.TranslateText += aiAnswer.Content;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The first chunk for a new id creates the row with that
                                        // chunk as its original text, using the current font size
                                        // and visibility flags.
                                        AiAnswerBeans.Add(new AiAnswerBean(AiAnswerId, aiAnswer.Content, "", FontSizeI, IsVisibleOriginal, IsVisibleTranslate));
                                        isOriginal = true;
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(newResponse.Msg))
                                    {
                                        OftenUtils.ShowToast(newResponse.Msg);
                                    }
                                    break;
                                }
                            }
                        }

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
                    // A non-success status is logged by code only; the response body is not read.
                    OftenUtils.InsertLog("AI回答失败", response.StatusCode.ToString());
                    SetDefaultAnswer(false);
                }
            }
            catch
            {
                // 处理异常情况
                SetDefaultAnswer(false);
            }
        }
    }
}
