/*
 * Runs a floating window that listens to either the microphone or the system's playback audio and
 * shows the live speech translation in two side-by-side lists: one for the source language and one
 * for the target language. A start click checks the login, the balance and the audio devices. It
 * then fetches a speech token, builds the recognizer, posts a start charge and only after that
 * begins recording, recognition, a one-second billing loop and an eight-minute token refresh.
 * While running, the loop posts a charge about every ten seconds and updates the stored history;
 * any failed charge or token refresh stops the session. Stopping posts an end charge, tears
 * everything down in reverse and saves any phrase still pending.
 */
using Microsoft.CognitiveServices.Speech;
using Microsoft.CognitiveServices.Speech.Audio;
using Microsoft.CognitiveServices.Speech.Translation;
using FentaLia.Common;
using FentaLia.Model;
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using FentaLia.Utils;
using NAudio.Wave;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using WpfAppTest;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.dialog;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;
using MessageBox = System.Windows.MessageBox;

namespace FentaLia.window
{
    public partial class DoubleWindow : Window
    {
        // 禁止实例化多个悬浮框
        private static DoubleWindow _instance;

        #region 变量
        /// <summary>
        /// True only between the end of StartSuperTranslate and the start of StopSuperTranslate.
        /// The start button reads it to choose between starting and stopping, and the Closed
        /// handler and a failed mid-session charge read it to decide whether to stop.
        /// </summary>
        private bool IsStart = false;
        /// <summary>
        /// Path of the WAV file for the current session, built from CreateTime in
        /// StartSuperTranslate and saved with each history update.
        /// </summary>
        private string AudioFilePath;
        /// <summary>
        /// Bound to the two list views in the constructor. Items are only added or changed on the
        /// UI thread through the Dispatcher calls in the recognition callbacks.
        /// </summary>
        private readonly ObservableCollection<TranslateTextBean> LeftTranslateTextBeans = new ObservableCollection<TranslateTextBean>();
        private readonly ObservableCollection<TranslateTextBean> RightTranslateTextBeans = new ObservableCollection<TranslateTextBean>();

        /// <summary>
        /// Created fresh on every start and set back to null on stop, so a new session never runs a
        /// second Tick handler on an old timer.
        /// </summary>
        private DispatcherTimer TokenTimer;
        /// <summary>
        /// Cancels the background billing loop started by StartTimer.
        /// </summary>
        private CancellationTokenSource TimeCts;
        /// <summary>
        /// Seconds elapsed in the current session. It is shown as "Ns" in TbTime and saved as the
        /// total duration in AddHistory.
        /// </summary>
        private int TimeCount = 0;
        /// <summary>
        /// Set by a successful mid-session charge (status 2). The billing loop reads it to start
        /// counting toward the next charge, so a failed charge stops further charges.
        /// </summary>
        private bool IsSuccess = false;
        /// <summary>
        /// Ticks counted since the last successful mid-session charge; the next charge is posted
        /// when it reaches 9.
        /// </summary>
        private int WaitTimes = 0;

        /// <summary>
        /// Source language: display name, recognition key (the combo box Value) and the second key
        /// (ChangeValue). The second key is both a translation target and the lookup key for the
        /// left column. The defaults hold until InitLan or a selection change replaces them.
        /// </summary>
        private string FromNameSuper = "英语（美国）";
        private string FromKeySuper = "en-US";
        private string FromTkeySuper = "en";

        /// <summary>
        /// Target language, same three parts. Here the recognition key is the one added as a
        /// translation target and used to read the right column.
        /// </summary>
        private string ToNameSuper = "简体中文";
        private string ToKeySuper = "zh-Hans";
        private string ToTkeySuper = "zh-CN";

        /// <summary>
        /// Built by InitSuperTranslate and started or stopped with the session. The token timer
        /// pushes a refreshed authorization token into it.
        /// </summary>
        private TranslationRecognizer TranReco;

        private string timeId = "";
        private string deviceName = "系统";

        /// <summary>
        /// Bill number returned by the start charge. It is sent with every later charge, so the
        /// mid-session and end charges refer to the bill the start charge opened.
        /// </summary>
        private string BillNumber = "";
        /// <summary>
        /// Session key in "yyyyMMddHHmmss" form, set at start. It ties the history header and every
        /// phrase row to one session and also names the audio file.
        /// </summary>
        private string CreateTime = "";
        /// <summary>
        /// Decrypted speech authorization token and service region, both from the token endpoint.
        /// TokenError clears them.
        /// </summary>
        private string WrToken = "";
        private string WrArea = "";
        /// <summary>
        /// Only one recording path is used per session. The microphone recorder is used when the
        /// mic setting is on; otherwise the file recorder and the loopback capture are used
        /// together.
        /// </summary>
        private AudioRecorder? audioRecorder = null;
        private MicrophoneRecorder? microphoneRecorder = null;
        private WasapiLoopbackCapture? recordCapture = null;

        /// <summary>
        /// Id of the list item that partial results currently overwrite. A final result increments
        /// it, so the next phrase starts a new row.
        /// </summary>
        private int LeftTranslationId = 1;
        private int RightTranslationId = 1;

        /// <summary>
        /// Kept in a field so the same delegate instance can be unsubscribed when the window
        /// closes.
        /// </summary>
        private Action<EventSet> EventSetAction;
        /// <summary>
        /// Latest partial result not yet finalized. StopSuperTranslate saves it through
        /// AddCenterData if the session ends mid-phrase.
        /// </summary>
        private string CenterOriginalText = "";
        private string CenterTranslateText = "";

        /// <summary>
        /// Font size and colors for new list items. They are read from settings once per start, so
        /// settings changed during a session only apply to the next one.
        /// </summary>
        private int fontSize = 14;
        private Brush LeftBrush;
        private Brush RightBrush;
        #endregion
        // 显示窗口的方法
        public static void ShowWindow()
        {
            // The Closed handler nulls the field, so after a close the next call builds a new
            // window instead of reactivating a closed one.
            if (_instance == null)
            {
                // 创建一个新的实例
                _instance = new DoubleWindow();
                // 订阅窗口关闭事件以重置实例变量
                _instance.Closed += (s, e) => _instance = null;
                _instance.Show();
            }
            else
            {
                // 如果窗口已存在，激活它
                if (_instance.WindowState == WindowState.Minimized)
                {
                    // Activate alone does not restore a minimized window, so the state is reset
                    // first.
                    _instance.WindowState = WindowState.Normal;
                }
                _instance.Activate();
            }
        }

        public DoubleWindow()
        {
            // 此调用是必需的
            InitializeComponent();
            // 初始化组件
            LvLeftContent.ItemsSource = LeftTranslateTextBeans;
            // The lists must be bound before recognition can add items; the bound collections then
            // drive both views.
            LvRightContent.ItemsSource = RightTranslateTextBeans;
            // 设置显示的应用程序当前使用的版本
            TbVersion.Text = "译妙蛙翻译官：V" + SettingTagUtils.GetKeyValue(Config.Version);
            // State 0 enables the controls before the async setup below fills in languages, device
            // label and background.
            SetStartState(0);
            InitLan();
            SetDeviceName();
            SetBackgroundType();
            InitEvent();
        }

        #region 页面事件
        private void InitEvent()
        {
            // The bus can publish from any thread, so handling runs through Dispatcher.Invoke.
            // SetType 0 refreshes the device label and 1 refreshes the background; other types and
            // messages with IsSend false are ignored.
            EventSetAction = (msg) =>
            {
                Dispatcher.Invoke(() =>
                {
                    if (msg.IsSend)
                    {
                        if (msg.SetType == 0)
                        {
                            SetDeviceName();
                        }
                        else if (msg.SetType == 1)
                        {
                            SetBackgroundType();
                        }
                    }
                });
            };
            SimpleEventBus.Subscribe(EventSetAction);
            // Unsubscribing stops the bus from calling into a closed window. A session still
            // running at close is stopped so recording, timers and recognition end with the
            // window.
            Closed += (s, e) =>
            {
                SimpleEventBus.Unsubscribe(EventSetAction);
                if (IsStart)
                {
                    StopSuperTranslate();
                }
            };
        }

        /// <summary>
        /// 处理按下鼠标左键的事件，允许窗口拖动，窗口处于最大化会取消最大化状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BdTop_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws when the left button is no longer pressed; the empty catch drops
            // that case.
            try
            {
                DragMove();
                WindowState = WindowState.Normal;
            }
            catch
            {
            }
        }

        private bool IsExpand = false;
        private void IgExpand_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string path = "";
            // Hidden rather than Collapsed, so the toggled controls keep their space in the
            // layout. The icon is chosen from the state before the flip.
            Visibility visibility = IsExpand ? Visibility.Hidden : Visibility.Visible;
            if (IsExpand)
            {
                path = AppDomain.CurrentDomain.BaseDirectory + "/image/icon_back.png";
            }
            else
            {
                path = AppDomain.CurrentDomain.BaseDirectory + "/image/icon_expand.png";
            }
            TbDevice.Visibility = visibility;
            TbTime.Visibility = visibility;
            BrLan.Visibility = visibility;
            BrStart.Visibility = visibility;
            IgRechare.Visibility = visibility;
            IgUser.Visibility = visibility;
            IgSet.Visibility = visibility;
            IgTopping.Visibility = visibility;
            IgExpand.Source = OftenUtils.GetImgBitmap(path);
            IsExpand = !IsExpand;
        }

        /// <summary>
        /// 设备名称
        /// </summary>
        private async void SetDeviceName()
        {
            // The label follows the same mic setting that chooses between microphone and loopback
            // capture when the session starts.
            bool HaveMic = await OftenUtils.IsMicAsync();
            if (HaveMic)
            {
                TbDevice.Text = "麦克风声音";
            }
            else
            {
                TbDevice.Text = "系统声音";
            }
        }

        /// <summary>
        /// 设置背景
        /// </summary>
        private async void SetBackgroundType()
        {
            int backgroundType = 1;
            SetBasicBean? setBasicBean = null;
            // The settings read runs off the UI thread; the await returns here before the brush is
            // set on BdTop.
            await Task.Run(() =>
            {
                setBasicBean = SetBasicManager.Instance.GetData();
            });
            if (setBasicBean != null)
            {
                backgroundType = setBasicBean.DefaultBackroud;
            }
            // ARGB hex strings. The first two types use alpha B3 (179 of 255, about 70% opaque)
            // over black or light gray. Any other value, including a missing settings row mapped
            // to 1 only when the row exists, ends in opaque black.
            string HexColor = "#B3000000";
            if (backgroundType == 1)
            {
                HexColor = "#B3000000";
            }
            else if (backgroundType == 2)
            {
                HexColor = "#B3E8E8E8";
            }
            else
            {
                HexColor = "#000000";
            }
            BdTop.Background = new BrushConverter().ConvertFromString(HexColor) as Brush;
        }


        /// <summary>
        /// 初始化语种
        /// </summary>
        private async void InitLan()
        {
            LanRecordsBean lanRecordsBean = null;
            await Task.Run(() =>
            {
                // Loads the saved language pair under Config.SuperType, which StartSuperTranslate
                // writes on every start. With no saved row, the en-US to zh-Hans defaults stay.
                lanRecordsBean = LanRecordsManager.Instance.GetDataById(Config.SuperType);
            });
            CbSouceLan.ItemsSource = OftenUtils.getSuperFromList();
            CbSouceLan.SelectedValuePath = "Value";
            CbSouceLan.DisplayMemberPath = "Name";

            CbTargetLan.ItemsSource = OftenUtils.getSuperToList();
            CbTargetLan.SelectedValuePath = "Value";
            CbTargetLan.DisplayMemberPath = "Name";
            if (lanRecordsBean != null)
            {
                FromKeySuper = lanRecordsBean.FromKey;
                ToKeySuper = lanRecordsBean.ToKey;
            }

            // Setting SelectedValue fires the SelectionChanged handlers, which fill in the
            // matching name and second key. If a saved value is not in the list, the selection
            // stays empty and the previous fields stay.
            CbSouceLan.SelectedValue = FromKeySuper;
            CbTargetLan.SelectedValue = ToKeySuper;
        }

        /// <summary>
        /// 源语言切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbSouceLan_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared or a value is not found; the
            // fields then keep their earlier values.
            LanSuperBean lanSuperBean = (LanSuperBean)CbSouceLan.SelectedItem;
            if (lanSuperBean != null)
            {
                FromNameSuper = lanSuperBean.Name;
                FromKeySuper = lanSuperBean.Value;
                FromTkeySuper = lanSuperBean.ChangeValue;
            }
        }

        /// <summary>
        /// 语言切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IgChange_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Swapping needs all four keys. An entry whose ChangeValue is empty blocks the swap
            // and asks the user to switch by hand.
            if (string.IsNullOrEmpty(FromKeySuper) || string.IsNullOrEmpty(FromTkeySuper) || string.IsNullOrEmpty(ToKeySuper) || string.IsNullOrEmpty(ToTkeySuper))
            {
                OftenUtils.ShowToast("暂不支持该语言的快捷切换，请手动切换");
                return;
            }
            string fromKey = FromKeySuper;
            string fromTkey = FromTkeySuper;
            string toKey = ToKeySuper;
            string toTkey = ToTkeySuper;

            FromKeySuper = toTkey;
            FromTkeySuper = toKey;
            ToKeySuper = fromTkey;
            ToTkeySuper = fromKey;

            // Setting the combo boxes runs the SelectionChanged handlers, which overwrite the
            // swapped fields with the values of the items actually selected.
            CbSouceLan.SelectedValue = FromKeySuper;
            CbTargetLan.SelectedValue = ToKeySuper;
        }

        /// <summary>
        /// 翻译语言切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbTargetLan_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LanSuperBean lanSuperBean = (LanSuperBean)CbTargetLan.SelectedItem;
            if (lanSuperBean != null)
            {
                ToNameSuper = lanSuperBean.Name;
                ToKeySuper = lanSuperBean.Value;
                ToTkeySuper = lanSuperBean.ChangeValue;
            }
        }

        /// <summary>
        /// 充值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IgRechare_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Publishes a request on the event bus with MainType 4; the user button below
            // publishes MainType 2 the same way.
            SimpleEventBus.Publish(new EventMain() { IsSend = true, MainType = 4 });
        }

        /// <summary>
        /// 账户
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IgUser_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SimpleEventBus.Publish(new EventMain() { IsSend = true, MainType = 2 });
        }

        /// <summary>
        /// 设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IgSet_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A new settings window opens on every click; its changes come back through the
            // EventSet subscription.
            new SettingWindow().Show();
        }

        /// <summary>
        /// 设置置顶
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IgTopping_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string icon;
            // The icon is chosen from the state before the flip: leaving topmost shows icon5 and
            // entering it shows icon_top.
            if (this.Topmost)
            {
                icon = AppDomain.CurrentDomain.BaseDirectory + "/image/icon5.png";
            }
            else
            {
                icon = AppDomain.CurrentDomain.BaseDirectory + "/image/icon_top.png";
            }
            this.Topmost = !this.Topmost;
            IgTopping.Source = OftenUtils.GetImgBitmap(icon);
        }

        /// <summary>
        /// 最小化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TbZoom_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TbClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 开始按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void BrStart_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Login is checked on every click, so an idle start and a stop are both refused
            // without a login.
            if (!await OftenUtils.IsLoginAsync())
            {
                ShowMsg("请先登录");
                return;
            }
            if (!IsStart)
            {
                //先校验余额
                bool isEnoughMoney = await OftenUtils.IsHaveMoney(4);
                if (!isEnoughMoney)
                {
                    ShowMsg("余额不足，请充值");
                    return;
                }

                bool haveMic = await OftenUtils.IsMicAsync();
                List<CheckBoxItem> devices;
                // The device list checked matches the capture path used later: input devices for
                // the microphone, output devices for loopback.
                if (haveMic)
                {
                    devices = OftenUtils.GetInDeviceList();
                }
                else
                {
                    devices = OftenUtils.GetOutDeviceList();
                }
                //查看录音设别
                int devicesCount = devices.Count;
                if (devicesCount <= 0)
                {
                    ShowMsg("可使用音频设备为空，请检查麦克风或扬声器");
                    return;
                }
                // Display settings are captured before the token request, so every item added in
                // this session uses the same size and colors.
                fontSize = await GetFontInt();
                LeftBrush = await GetBrush(0);
                RightBrush = await GetBrush(1);

                // Starts the chain GetToken → InitSuperTranslate → Deduction(1) →
                // StartSuperTranslate. Each step only runs if the one before it succeeds.
                await GetToken();
            }
            else
            {
                await Deduction(3);
            }
        }

        /// <summary>
        /// 设置开始按钮的状态
        /// </summary>
        /// <param name="state">0默认1等待2正在转换</param>
        private void SetStartState(int state)
        {
            // Runs through the Dispatcher because it is also called from the billing loop thread.
            // State 1 disables everything, start included, while a request is in flight. State 2
            // leaves only the start button enabled so the session can be ended. Closing and
            // minimizing stay blocked in both.
            Dispatcher.Invoke(() =>
            {
                switch (state)
                {
                    case 0:
                        StartLoading.Visibility = Visibility.Hidden;
                        TbStart.Visibility = Visibility.Visible;
                        TbStart.Text = "开始";
                        TbDesc.Visibility = Visibility.Visible;
                        //设置默认值
                        CbSouceLan.IsEnabled = true;
                        IgChange.IsEnabled = true;
                        CbTargetLan.IsEnabled = true;
                        BrStart.IsEnabled = true;
                        IgRechare.IsEnabled = true;
                        IgUser.IsEnabled = true;
                        IgSet.IsEnabled = true;
                        TbZoom.IsEnabled = true;
                        TbClose.IsEnabled = true;
                        break;
                    case 1:
                        StartLoading.Visibility = Visibility.Visible;
                        TbStart.Visibility = Visibility.Hidden;
                        BrStart.IsEnabled = false;
                        CbSouceLan.IsEnabled = false;
                        IgChange.IsEnabled = false;
                        CbTargetLan.IsEnabled = false;
                        IgRechare.IsEnabled = false;
                        IgUser.IsEnabled = false;
                        IgSet.IsEnabled = false;
                        TbZoom.IsEnabled = false;
                        TbClose.IsEnabled = false;
                        break;
                    case 2:
                        StartLoading.Visibility = Visibility.Hidden;
                        TbStart.Visibility = Visibility.Visible;
                        TbStart.Text = "结束";
                        TbDesc.Visibility = Visibility.Hidden;
                        CbSouceLan.IsEnabled = false;
                        IgChange.IsEnabled = false;
                        CbTargetLan.IsEnabled = false;
                        BrStart.IsEnabled = true;
                        IgRechare.IsEnabled = false;
                        IgUser.IsEnabled = false;
                        IgSet.IsEnabled = false;
                        TbZoom.IsEnabled = false;
                        TbClose.IsEnabled = false;
                        break;
                }
            });
        }

        /// <summary>
        /// Toast显示提示
        /// </summary>
        /// <param name="msg"></param>
        private void ShowMsg(string msg)
        {
            Dispatcher.Invoke(() =>
            {
                OftenUtils.ShowToast(msg);
            });
        }


        /// <summary>
        /// 获取Token失败
        /// </summary>
        private void TokenError()
        {
            // Clears the token and region so a stale pair is not reused, then returns the button
            // to idle.
            WrToken = "";
            WrArea = "";
            SetStartState(0);
            ShowMsg("网络异常，服务连接失败！");
        }

        /// <summary>
        /// 获取Token
        /// </summary>
        /// <returns></returns>
        private async Task GetToken()
        {
            // The button stays in the waiting state from here until StartSuperTranslate sets state
            // 2, or until an error resets it to 0.
            SetStartState(1);
            //首先获取平台
            BaseResponse<DefaultKeyBean> WrTokenResponse = await HttpUtils.BaseGetAsync<DefaultKeyBean>(HttpUrl.GetWrToken);
            if (WrTokenResponse != null && WrTokenResponse.IsSucceed && WrTokenResponse.Result != null)
            {
                DefaultKeyBean? result = WrTokenResponse.Result;
                if (result != null)
                {
                    // The key arrives encrypted and is decrypted before it is used as the speech
                    // authorization token.
                    WrToken = Encrypt.DecryptStr(result.Key);
                    WrArea = result.Area;
                    InitSuperTranslate();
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
        /// 扣费
        /// </summary>
        /// <param name="type">1开始2中间3结束</param>
        private async Task Deduction(int type)
        {
            // For the end charge, capture and recognition stop before the request, so the session
            // ends whether or not the request succeeds.
            if (type == 3)
            {
                SetStartState(1);
                StopSuperTranslate();
            }
            // The body is built from status and BillNumber by GetJson below.
            BaseResponse<string> response = await HttpUtils.BasePost<string>(GetJson(type), HttpUrl.Deduction);
            if (response != null && response.IsSucceed)
            {
                switch (type)
                {
                    // Recording starts only after the server has accepted the start charge and
                    // returned the bill number used by later charges.
                    case 1:
                        if (response.Result != null)
                        {
                            BillNumber = response.Result;
                        }
                        StartSuperTranslate();
                        break;
                    case 2:
                        // Lets the billing loop count toward the next mid-session charge.
                        IsSuccess = true;
                        break;
                }
            }
            else
            {
                // Any failure returns the button to idle. A login-token error closes the window
                // and publishes MainType 0. A no-points message opens the recharge flow. In both
                // cases a mid-session charge stops recognition first.
                SetStartState(0);
                if (response != null && response.Message != null)
                {
                    if (response.Message == Config.TokenError)
                    {
                        if (type == 2)
                        {
                            StopSuperTranslate();
                        }
                        this.Dispatcher.Invoke(() => Close());
                        SimpleEventBus.Publish(new EventMain() { IsSend = true, MainType = 0 });
                    }
                    else if (response.Message.Contains(Config.NoPoint))
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            if (type == 2)
                            {
                                StopSuperTranslate();
                            }
                            OftenUtils.GoRechare();
                        });
                    }
                }
                // A failed start charge also shows a network message. A failed mid-session charge
                // stops a session that is still running, which also ends billing.
                if (type == 1)
                {
                    ShowMsg("开始请求失败，请检查网络是否可用！");
                }
                else if (type == 2)
                {
                    if (IsStart)
                    {
                        StopSuperTranslate();
                    }
                }
            }
        }

        private string GetJson(int status)
        {
            // Example body for a mid-session charge: type Config.DoubleType, status 2, and no set
            // to the bill number from the start charge. For the start charge, no still holds the
            // previous session's number, or empty on the first start.
            JsonObject jsonObject = new JsonObject
            {
                { "type", Config.DoubleType},
                { "status", status },
                { "no", BillNumber },
            };
            return jsonObject.ToString();
        }


        /// <summary>
        /// 初始化监听
        /// </summary>
        private async void InitSuperTranslate()
        {
            try
            {
                bool HaveMic = await OftenUtils.IsMicAsync();
                // The region returned with the token forms the host of the universal v2 endpoint.
                // Authentication uses the token rather than a subscription key, so the token timer
                // can later replace it.
                string region = string.Format("wss://{0}.stt.speech.microsoft.com/speech/universal/v2", WrArea);
                SpeechTranslationConfig config = SpeechTranslationConfig.FromEndpoint(new Uri(region));
                config.AuthorizationToken = WrToken;
                // Two translation targets are requested: the source's second key and the target
                // key. Both columns are read from the translation results under exactly these
                // keys.
                config.AddTargetLanguage(FromTkeySuper);
                config.AddTargetLanguage(ToKeySuper);
                // The spoken language is auto-detected from an open range rather than fixed to the
                // selected source language.
                AutoDetectSourceLanguageConfig autoDetectSourceLanguageConfig = AutoDetectSourceLanguageConfig.FromOpenRange();
                AudioConfig audioConfig;
                if (HaveMic)
                {
                    audioConfig = AudioConfig.FromDefaultMicrophoneInput();
                }
                else
                {
                    // The push stream and the loopback capture both use 16 kHz, 16-bit, mono PCM,
                    // so the captured bytes can be written to the stream unchanged.
                    PushAudioInputStream pushStream = AudioInputStream.CreatePushStream(AudioStreamFormat.GetWaveFormatPCM(16000, 16, 1));
                    audioConfig = AudioConfig.FromStreamInput(pushStream);
                    recordCapture = new WasapiLoopbackCapture()
                    {
                        WaveFormat = new WaveFormat(16000, 16, 1)
                    };
                    recordCapture.DataAvailable += (s, a) =>
                    {
                        // Only the first BytesRecorded bytes of the event buffer hold new audio,
                        // so exactly that many are copied before writing.
                        byte[] buffer = new byte[a.BytesRecorded];
                        Buffer.BlockCopy(a.Buffer, 0, buffer, 0, a.BytesRecorded);
                        pushStream.Write(buffer);
                    };
                    recordCapture.RecordingStopped += (s, a) =>
                    {
                        // Closing the push stream ends the recognizer's input when capture stops.
                        pushStream.Close();
                    };
                }
                // Capture is only set up here; StartSuperTranslate starts it once the start charge
                // succeeds.
                TranReco = new TranslationRecognizer(config, autoDetectSourceLanguageConfig, audioConfig);
                TranReco.Recognizing += (object sender, TranslationRecognitionEventArgs e) =>
                {
                    Recognizing_Super(sender, e);
                };
                TranReco.Recognized += (object sender, TranslationRecognitionEventArgs e) =>
                {
                    Recognized_Super(sender, e);
                };
                //扣费
                await Deduction(1);
            }
            catch (Exception ex)
            {
                SetStartState(0);
                OftenUtils.InsertLog("初始化超精时发生异常", ex.ToString());
                // Failing to load the native Speech.core.dll opens the download dialog; any other
                // error is shown as a toast. Both paths log the exception and reset the button
                // first.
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
        /// 翻译中回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Recognizing_Super(object sender, TranslationRecognitionEventArgs e)
        {
            // The SDK raises this event off the UI thread with a growing partial phrase. A missing
            // key gives an empty string.
            var translations = e.Result.Translations;
            string OriginalText = translations.TryGetValue(FromTkeySuper, out string regOriginalText) ? regOriginalText : "";
            string TranslateText = translations.TryGetValue(ToKeySuper, out string regTranslateText) ? regTranslateText : "";
            // The partial pair is stored before the empty check, so a result with one side empty
            // also clears what AddCenterData would save at stop.
            CenterOriginalText = OriginalText;
            CenterTranslateText = TranslateText;
            if (string.IsNullOrEmpty(OriginalText) || string.IsNullOrEmpty(TranslateText))
            {
                return;
            }
            // The bound collections may only change on the UI thread, so the update is marshalled
            // there.
            Dispatcher.Invoke(async () =>
            {
                await AddData(OriginalText, TranslateText, false);
            });
        }

        /// <summary>
        /// 翻译后回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Recognized_Super(object sender, TranslationRecognitionEventArgs e)
        {
            //第一个Dictionary<string, string>是原始
            var translations = e.Result.Translations;
            // Final result of a phrase; it overwrites the last partial row and then closes it.
            string OriginalText = translations.TryGetValue(FromTkeySuper, out string regOriginalText) ? regOriginalText : "";
            string TranslateText = translations.TryGetValue(ToKeySuper, out string regTranslateText) ? regTranslateText : "";
            if (string.IsNullOrEmpty(OriginalText) || string.IsNullOrEmpty(TranslateText))
            {
                return;
            }
            Dispatcher.Invoke(async () =>
            {
                await AddData(OriginalText, TranslateText, true);
            });
        }

        /// <summary>
        /// 添加数据到界面上
        /// </summary>
        private async Task AddData(string OriginalText, string TranslateText, bool isLast)
        {
            // Both helpers finish synchronously, so the items have been updated by the time
            // WhenAll returns.
            Task task1 = AddLeftData(OriginalText);
            Task task2 = AddRightData(TranslateText);
            await Task.WhenAll(task1, task2);
            // Moving both ids forward makes the next partial result create new rows. Two history
            // rows are saved under this session's CreateTime: the original with an empty
            // translation, then the translation with an empty original. The pending partial is
            // then cleared so StopSuperTranslate does not save this phrase a second time.
            if (isLast)
            {
                timeId = DateTime.Now.ToString("yyyyMMddHHmmss");
                LeftTranslationId++;
                RightTranslationId++;
                await HistoryListManager.Instance.InsertData(timeId, CreateTime, OriginalText, "");
                timeId = DateTime.Now.ToString("yyyyMMddHHmmss");
                await HistoryListManager.Instance.InsertData(timeId, CreateTime, "", TranslateText);
                CenterOriginalText = "";
                CenterTranslateText = "";
            }
        }

        private Task AddLeftData(string OriginalText)
        {
            // Partial results for one phrase keep updating the same row found by the current id;
            // only the first result for a new id adds a row.
            TranslateTextBean? translateTextBean = LeftTranslateTextBeans
                .FirstOrDefault(i => i.Id == LeftTranslationId);
            if (translateTextBean != null)
            {
                translateTextBean.OriginalText = OriginalText;
            }
            else
            {
                LeftTranslateTextBeans
                    .Add(new TranslateTextBean(LeftTranslationId, OriginalText, "", fontSize, fontSize,
                       LeftBrush, LeftBrush, true, true));
            }
            // Scrolling is queued with BeginInvoke so it runs after the list view has processed
            // the added or changed item.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // 确保列表中至少有一个元素
                if (LvLeftContent.Items.Count > 0)
                {
                    LvLeftContent.ScrollIntoView(LvLeftContent.Items[LvLeftContent.Items.Count - 1]);
                }
            }));
            return Task.CompletedTask;
        }

        private Task AddRightData(string TranslateText)
        {
            // Same update-or-add rule as the left list, using RightTranslationId and the
            // translated text.
            TranslateTextBean? translateTextBean = RightTranslateTextBeans
                .FirstOrDefault(i => i.Id == RightTranslationId);
            if (translateTextBean != null)
            {
                translateTextBean.TranslateText = TranslateText;
            }
            else
            {
                RightTranslateTextBeans
                    .Add(new TranslateTextBean(RightTranslationId, "", TranslateText, fontSize, fontSize,
                RightBrush, RightBrush, true, true));
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // 确保列表中至少有一个元素
                if (LvRightContent.Items.Count > 0)
                {
                    LvRightContent.ScrollIntoView(LvRightContent.Items[LvRightContent.Items.Count - 1]);
                }
            }));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns 20 when no settings row exists. The 14 in the field only applies until the first
        /// start.
        /// </summary>
        private async Task<int> GetFontInt()
        {
            //字大小
            int fontSize = 20;
            SetBasicBean? setBasicBean = null;
            await Task.Run(() =>
            {
                setBasicBean = SetBasicManager.Instance.GetData();
            });
            if (setBasicBean != null)
            {
                fontSize = setBasicBean.FontSize;
            }
            return fontSize;
        }

        /// <summary>
        /// Type 0 selects the original-text color and any other value selects the translation
        /// color. With no settings row, color code 0 is passed to GetColorBrush.
        /// </summary>
        private async Task<Brush> GetBrush(int type)
        {
            int brushType = 0;
            SetBasicBean? setBasicBean = null;
            await Task.Run(() =>
            {
                setBasicBean = SetBasicManager.Instance.GetData();
            });
            if (setBasicBean != null)
            {
                if (type == 0)
                {
                    brushType = setBasicBean.OriginalColor;
                }
                else
                {
                    brushType = setBasicBean.TranslationColor;
                }
            }
            return OftenUtils.GetColorBrush(brushType);
        }

        /// <summary>
        /// 添加中间数据
        /// </summary>
        /// <returns></returns>
        private async Task AddCenterData()
        {
            // Saves a phrase that was still partial when the session stopped, in the same two-row
            // form as a final one. Nothing is saved unless both sides have text.
            if (!string.IsNullOrEmpty(CenterOriginalText) && !string.IsNullOrEmpty(CenterTranslateText))
            {
                timeId = DateTime.Now.ToString("yyyyMMddHHmmss");
                await HistoryListManager.Instance.InsertData(timeId, CreateTime, CenterOriginalText, "");
                timeId = DateTime.Now.ToString("yyyyMMddHHmmss");
                await HistoryListManager.Instance.InsertData(timeId, CreateTime, "", CenterTranslateText);
                CenterOriginalText = "";
                CenterTranslateText = "";
            }
        }

        /// <summary>
        /// 插入或更新历史记录
        /// </summary>
        /// <returns></returns>
        private async Task AddHistory()
        {
            // Duration as whole seconds, for example TimeCount 95 gives "95s". The record keyed by
            // CreateTime is updated on each mid-session charge and again at stop, so it shows the
            // latest length, audio path and title.
            string allTime = $"{TimeCount}s";
            try
            {
                await HistoryManager.Instance.UpdateData(CreateTime, allTime, DateTime.Now.ToString("yyyyMMddHHmmss")
                , AudioFilePath, Contants.DoubleSuper + DateTime.Now.ToString("yyyyMMddHHmmss"), Config.DoubleType);
            }
            catch (Exception ex)
            {
                OftenUtils.InsertLog("插入历史记录失败", ex.ToString());
            }
        }

        /// <summary>
        /// 开始token定时器
        /// </summary>
        private void StartTokenTimer()
        {
            // DispatcherTimer ticks on the UI thread. The token is refreshed every eight minutes
            // while a session runs.
            TokenTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMinutes(8)
            };
            TokenTimer.Tick += Token_Timer_Tick;
            TokenTimer.Start();
        }

        /// <summary>
        /// 停止token定时器
        /// </summary>
        private void StopTokenTimer()
        {
            if (TokenTimer != null)
            {
                TokenTimer.Stop();
                // The handler is removed and the field cleared so a later StartTokenTimer cannot
                // leave two handlers on one timer.
                TokenTimer.Tick -= Token_Timer_Tick;
                TokenTimer = null;
            }
        }

        /// <summary>
        /// A successful response replaces the token on the running recognizer without restarting
        /// it. A failed response resets the button and posts the end charge, which stops the
        /// session.
        /// </summary>
        private async void Token_Timer_Tick(object? sender, EventArgs? e)
        {
            //首先获取平台
            BaseResponse<DefaultKeyBean> WrTokenResponse = await HttpUtils.BaseGetAsync<DefaultKeyBean>(HttpUrl.GetWrToken);
            if (WrTokenResponse != null && WrTokenResponse.IsSucceed && WrTokenResponse.Result != null)
            {
                DefaultKeyBean? result = WrTokenResponse.Result;
                if (result != null)
                {
                    WrToken = Encrypt.DecryptStr(result.Key);
                    WrArea = result.Area;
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

        /// <summary>
        /// 开始计时监听
        /// </summary>
        private void StartTimer()
        {
            // A new source per session, because StopTimer disposes the previous one.
            TimeCts = new CancellationTokenSource();
            _ = Task.Run(async () =>
            {
                // count is local and never reset, so the count == 10 branch fires only once, on
                // the tenth tick. After that, charges depend on IsSuccess. Trace: tick 10 charges
                // and sets IsSuccess; ticks 11–19 raise WaitTimes to 9, which charges again; ticks
                // 20–28 repeat. So a charge goes out every nine ticks of roughly one second plus
                // the request time.
                int count = 0;
                WaitTimes = 0;
                IsSuccess = false;
                while (!TimeCts.Token.IsCancellationRequested)
                {
                    count++;
                    TimeCount++;
                    // The label is set through the Dispatcher because this loop runs on a
                    // thread-pool thread.
                    this.Dispatcher.Invoke(() =>
                    {
                        TbTime.Text = $"{TimeCount}s";
                    });
                    if (count == 10)
                    {
                        // History is updated before each charge, so the stored duration matches
                        // the time being billed.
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
                    // Cancellation ends the loop either at the while check or by this delay
                    // throwing inside the discarded task.
                    await Task.Delay(1000, TimeCts.Token);
                }
            }, TimeCts.Token);
        }

        /// <summary>
        /// 停止计时监听
        /// </summary>
        private void StopTimer()
        {
            TimeCts?.Cancel();
            TimeCts?.Dispose();
        }

        /// <summary>
        /// 开启超精
        /// </summary>
        private async void StartSuperTranslate()
        {
            // Resets the counter, rows and ids, so each session starts with empty lists and row id
            // 1.
            TimeCount = 0;
            LeftTranslateTextBeans.Clear();
            RightTranslateTextBeans.Clear();
            LeftTranslationId = 1;
            RightTranslationId = 1;
            // Saves the current language pair under Config.SuperType; InitLan loads it the next
            // time a window opens.
            await LanRecordsManager.Instance.UpdateData(FromNameSuper, FromKeySuper, ToNameSuper, ToKeySuper, "", Contants.Super, Config.SuperType);
            CreateTime = DateTime.Now.ToString("yyyyMMddHHmmss");
            AudioFilePath = Config.AudioFilePath + CreateTime + "_Record.wav";
            bool HaveMic = await OftenUtils.IsMicAsync();
            // The mic setting is read again here to pick the recorder. In loopback mode, the same
            // capture feeds both the recognizer's push stream and the file recorder, which records
            // to AudioFilePath.
            if (HaveMic)
            {
                microphoneRecorder = new MicrophoneRecorder(AudioFilePath, 16000, 1);
                microphoneRecorder?.Start();
            }
            else
            {
                audioRecorder = new AudioRecorder(AudioFilePath);
                audioRecorder?.Start();
                recordCapture?.StartRecording();
            }
            // The billing loop and token timer start before recognition, so time is counted from
            // the moment recording begins.
            StartTimer();
            StartTokenTimer();

            if (TranReco != null)
            {
                await TranReco.StartContinuousRecognitionAsync();
            }
            // IsStart becomes true only after recognition has started.
            IsStart = true;
            SetStartState(2);
        }

        /// <summary>
        /// 停止转换
        /// </summary>
        private async void StopSuperTranslate()
        {
            // Cleared first, so a failing mid-session charge during shutdown does not trigger a
            // second stop.
            IsStart = false;
            bool HaveMic = await OftenUtils.IsMicAsync();
            if (HaveMic)
            {
                microphoneRecorder?.Stop();
            }
            else
            {
                audioRecorder?.Stop();
                // The capture is dropped after stopping; the next InitSuperTranslate builds a new
                // one along with a new push stream.
                recordCapture?.StopRecording();
                recordCapture = null;
            }
            StopTimer();
            StopTokenTimer();
            if (TranReco != null)
            {
                await TranReco.StopContinuousRecognitionAsync();
            }
            // Recognition stops before the pending partial is saved, and the final history update
            // runs after it, so both reflect the finished session.
            await AddCenterData();
            await AddHistory();
            IsStart = false;
            SetStartState(0);
        }
        #endregion

    }
}
