/*
 * Runs a two-sided live interpretation window: the left side feeds system playback audio, captured
 * by WASAPI loopback, into a speech translation recognizer, and the right side translates the
 * default microphone. Each side has its own languages, transcript list, bill number and timers. A
 * start click checks login, balance and audio devices, fetches a speech token if none is cached,
 * and posts a start deduction whose returned bill number is used by later deductions; it then
 * builds the recognizer and starts it. While a side runs, one background thread shows elapsed
 * seconds and writes a history row every 10 seconds, and another posts periodic deductions; a
 * failed periodic post stops that side. Interim recognition results overwrite the current
 * transcript row, while final ones insert it into the history list and advance the row id. A
 * DispatcherTimer refreshes the token every 8 minutes and pushes it into existing recognizers, and
 * saved settings and languages are loaded at construction.
 */
using Microsoft.CognitiveServices.Speech;
using Microsoft.CognitiveServices.Speech.Audio;
using Microsoft.CognitiveServices.Speech.Translation;
using Microsoft.Win32;
using FentaLia.Common;
using FentaLia.Model;
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using FentaLia.Utils;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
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

namespace FentaLia.window
{
    /// <summary>
    /// LiveInterviewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LiveInterviewWindow : Window
    {
        /// <summary>
        /// Created and started once from the constructor by InitTokenTimer, and it keeps firing for
        /// the window's lifetime whether or not either side is running.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer? TokenTimer;
        /// <summary>
        /// Bound to LeftListBox in InitView. Rows are matched by Id in AddListData, so interim
        /// results update one row in place instead of appending a new row for every partial result.
        /// </summary>
        private ObservableCollection<TranslateTextBean> LeftTranslateTextBeans = new ObservableCollection<TranslateTextBean>();

        /// <summary>
        /// LeftFromKey becomes SpeechRecognitionLanguage and LeftToKey is passed to
        /// AddTargetLanguage in InitRecognize. The Tkey pair holds the ChangeValue of the selected
        /// items. These defaults only hold until InitLan selects saved values and SelectionChanged
        /// overwrites them.
        /// </summary>
        private string LeftFromKey = "en-US";
        private string LeftToKey = "zh-Hans";
        private string LeftFromTkey = "en";
        private string LeftToTkey = "zh-CN";
        /// <summary>
        /// Caption visibility flags set by SetCaptionsType; they are copied into each new row when
        /// AddListData creates it.
        /// </summary>
        private bool LeftIsVisibleOriginal = true;
        private bool LeftIsVisibleTranslate = true;
        /// <summary>
        /// Speaker name set by SetSpokesman; when non-empty it is prepended with a full-width colon
        /// to every interim and final original text on this side.
        /// </summary>
        private string LeftSpokesman = "";

        private ObservableCollection<TranslateTextBean> RightTranslateTextBeans = new ObservableCollection<TranslateTextBean>();

        private string RightFromKey = "en-US";
        private string RightToKey = "zh-Hans";
        private string RightFromTkey = "en";
        private string RightToTkey = "zh-CN";
        private bool RightIsVisibleOriginal = true;
        private bool RightIsVisibleTranslate = true;
        private string RightSpokesman = "";

        /// <summary>
        /// Null until InitRecognize succeeds, and reset to null when construction throws; the
        /// deduction methods check for null before calling StartTranslate.
        /// </summary>
        private TranslationRecognizer? LeftRecognize;
        private TranslationRecognizer? RightRecognize;

        /// <summary>
        /// Both timer threads of a side loop only while this flag is true, so setting it false in
        /// StopTranslate is what ends them after their current one-second sleep.
        /// </summary>
        private bool LeftIsStart = false;
        private bool RightIsStart = false;
        private AudioRecorder? audioRecorder;
        private MicrophoneRecorder? microphoneRecorder;
        /// <summary>
        /// Loopback capture of the system's playback audio; its DataAvailable handler writes into
        /// the push stream that the left recognizer reads.
        /// </summary>
        private WasapiLoopbackCapture? LeftCapture;


        /// <summary>
        /// Cached speech service token and region. An empty value makes StartRecognize fetch new
        /// ones, and SetDefaultToken clears both after any failed fetch so a stale pair is not
        /// reused.
        /// </summary>
        private string WrToken = "";
        private string WrArea = "";

        //左侧设置
        private int LeftFontSize = 14;
        /// <summary>
        /// Brushes handed to new left rows; SetOriginalBrush and SetTranslationBrush replace them.
        /// </summary>
        private Brush LeftOriginalBrush = OftenUtils.GetColorBrush(1);
        private Brush LeftTranslationBrush = OftenUtils.GetColorBrush(2);

        //右侧设置
        private int RightFontSize = 14;
        private Brush RightOriginalBrush = OftenUtils.GetColorBrush(1);
        private Brush RightTranslationBrush = OftenUtils.GetColorBrush(2);

        /// <summary>
        /// Id of the transcript row currently being filled. It is reset to 1 on each start and
        /// incremented only after a final result carrying both texts is added.
        /// </summary>
        private int LeftCurrentId = 1;
        private int RightCurrentId = 1;
        /// <summary>
        /// Filled from the result of a successful start deduction (type 1) and sent as "no" in
        /// every later deduction for that side until the next successful start.
        /// </summary>
        private string LeftBillNumber = "";
        private string RightBillNumber = "";

        /// <summary>
        /// Fourteen-digit timestamp taken in InitRecognize. It names the session's audio file and
        /// is passed as the creation time to both history managers for every row the session
        /// writes.
        /// </summary>
        private string LeftCreateTime = "";
        private string RightCreateTime = "";
        private string LeftAudioFilePath = "";
        private string RightAudioFilePath = "";

        /// <summary>
        /// Set by a successful periodic deduction (type 2) and consumed by LeftInitTimer, which
        /// then counts seconds in LeftWaitTimes before posting again.
        /// </summary>
        private bool LeftIsSuccess = false;

        private bool RightIsSuccess = false;

        /// <summary>
        /// Seconds counted since the last successful periodic deduction; reset to 0 when a timer
        /// thread starts and after each post it triggers.
        /// </summary>
        private int LeftWaitTimes = 0;
        private int RightWaitTimes = 0;

        /// <summary>
        /// InitializeComponent must run first because every Init method touches named controls.
        /// InitLan and InitSetting are async void, so the constructor returns before their database
        /// reads finish and the field defaults apply meanwhile.
        /// </summary>
        public LiveInterviewWindow()
        {
            InitializeComponent();
            InitView();
            InitLan();
            InitSetting();
            InitTokenTimer();
        }

        private void InitView()
        {
            LeftListBox.ItemsSource = LeftTranslateTextBeans;
            RightListBox.ItemsSource = RightTranslateTextBeans;
            // Appends the stored version value to the fixed prefix shown in the title area.
            Version.Text = "译妙蛙翻译官：V" + SettingTagUtils.GetKeyValue(Config.Version);
        }

        /// <summary>
        /// Each side's saved language record is read on the thread pool, and control then returns
        /// to the UI thread to fill the combo boxes. When no record exists, the code falls back to
        /// en-US as source and zh-Hans as target.
        /// </summary>
        private async void InitLan()
        {
            LanRecordsBean? leLan = null;
            await Task.Run(() => { leLan = LanRecordsManager.Instance.GetDataById(Config.LeftLiveType); });
            // ItemsSource, SelectedValuePath and DisplayMemberPath are set before SelectedValue so
            // that the saved key can be matched against the Value of an item.
            LeftSouceLan.ItemsSource = OftenUtils.getSuperFromList();
            LeftSouceLan.SelectedValuePath = "Value";
            LeftSouceLan.DisplayMemberPath = "Name";
            LeftTargetLan.ItemsSource = OftenUtils.getSuperToList();
            LeftTargetLan.SelectedValuePath = "Value";
            LeftTargetLan.DisplayMemberPath = "Name";
            if (leLan != null)
            {
                LeftFromKey = leLan.FromKey;
                LeftToKey = leLan.ToKey;
            }
            else
            {
                LeftFromKey = "en-US";
                LeftToKey = "zh-Hans";
            }
            // A change of selection raises SelectionChanged, which also copies ChangeValue into
            // LeftFromTkey and LeftToTkey.
            LeftSouceLan.SelectedValue = LeftFromKey;
            LeftTargetLan.SelectedValue = LeftToKey;

            LanRecordsBean? riLan = null;
            await Task.Run(() => { riLan = LanRecordsManager.Instance.GetDataById(Config.RightLiveType); });
            RightSouceLan.ItemsSource = OftenUtils.getSuperFromList();
            RightSouceLan.SelectedValuePath = "Value";
            RightSouceLan.DisplayMemberPath = "Name";
            RightTargetLan.ItemsSource = OftenUtils.getSuperToList();
            RightTargetLan.SelectedValuePath = "Value";
            RightTargetLan.DisplayMemberPath = "Name";
            if (riLan != null)
            {
                RightFromKey = riLan.FromKey;
                RightToKey = riLan.ToKey;
            }
            else
            {
                RightFromKey = "en-US";
                RightToKey = "zh-Hans";
            }
            RightSouceLan.SelectedValue = RightFromKey;
            RightTargetLan.SelectedValue = RightToKey;
        }

        /// <summary>
        /// SelectedItem is null when nothing is selected, for example when a saved key matches no
        /// item. In that case the fields keep their previous values.
        /// </summary>
        private void LeftSouceLan_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LanSuperBean? lanSuperBean = (LanSuperBean)LeftSouceLan.SelectedItem;
            if (lanSuperBean != null)
            {
                LeftFromKey = lanSuperBean.Value;
                LeftFromTkey = lanSuperBean.ChangeValue;
            }
        }

        /// <summary>
        /// Target-side counterpart of LeftSouceLan_SelectionChanged; it keeps LeftToKey and
        /// LeftToTkey in step with the selected item.
        /// </summary>
        private void LeftTargetLan_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LanSuperBean? lanSuperBean = (LanSuperBean)LeftTargetLan.SelectedItem;
            if (lanSuperBean != null)
            {
                LeftToKey = lanSuperBean.Value;
                LeftToTkey = lanSuperBean.ChangeValue;
            }
        }

        /// <summary>
        /// Right-side counterpart of the left source handler.
        /// </summary>
        private void RightSouceLan_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LanSuperBean? lanSuperBean = (LanSuperBean)RightSouceLan.SelectedItem;
            if (lanSuperBean != null)
            {
                RightFromKey = lanSuperBean.Value;
                RightFromTkey = lanSuperBean.ChangeValue;
            }
        }

        /// <summary>
        /// Right-side counterpart of the left target handler.
        /// </summary>
        private void RightTargetLan_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LanSuperBean? lanSuperBean = (LanSuperBean)RightTargetLan.SelectedItem;
            if (lanSuperBean != null)
            {
                RightToKey = lanSuperBean.Value;
                RightToTkey = lanSuperBean.ChangeValue;
            }
        }

        private void LeftChange_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Quick switching is refused with a toast unless all four left language fields are
            // non-empty; the same guard applies on the right side.
            if (string.IsNullOrEmpty(LeftFromKey) || string.IsNullOrEmpty(LeftFromTkey) || string.IsNullOrEmpty(LeftToKey) || string.IsNullOrEmpty(LeftToTkey))
            {
                OftenUtils.ShowToast("暂不支持该语言的快捷切换，请手动切换");
            }
            else
            {
                string changeFromKey = LeftFromKey;
                string changeFromTkey = LeftFromTkey;
                string changeToKey = LeftToKey;
                string changeToTkey = LeftToTkey;
                LeftFromKey = changeToTkey;
                LeftFromTkey = changeToKey;
                LeftToKey = changeFromTkey;
                LeftToTkey = changeFromKey;
                LeftSouceLan.SelectedValue = LeftFromKey;
                LeftTargetLan.SelectedValue = LeftToKey;
            }
        }

        private void RightChange_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same four-field guard as the left side, applied to the right-side fields.
            if (string.IsNullOrEmpty(RightFromKey) || string.IsNullOrEmpty(RightFromTkey) || string.IsNullOrEmpty(RightToKey) || string.IsNullOrEmpty(RightToTkey))
            {
                OftenUtils.ShowToast("暂不支持该语言的快捷切换，请手动切换");
            }
            else
            {
                string changeFromKey = RightFromKey;
                string changeFromTkey = RightFromTkey;
                string changeToKey = RightToKey;
                string changeToTkey = RightToTkey;
                RightFromKey = changeToTkey;
                RightFromTkey = changeToKey;
                RightToKey = changeFromTkey;
                RightToTkey = changeFromKey;
                RightSouceLan.SelectedValue = RightFromKey;
                RightTargetLan.SelectedValue = RightToKey;
            }
        }
        private void InitTokenTimer()
        {
            TokenTimer = new DispatcherTimer();
            // Eight minutes between refreshes; the first refresh happens one interval after
            // construction, and until then StartRecognize fetches on demand.
            TokenTimer.Interval = TimeSpan.FromMinutes(8);
            TokenTimer.Tick += Token_Timer_Tick;
            TokenTimer.Start();
        }

        /// <summary>
        /// On success the key is decrypted into WrToken and the area stored. The new token is then
        /// assigned to any existing recognizer, so a running session keeps authorizing without a
        /// restart.
        /// </summary>
        private async void Token_Timer_Tick(object? sender, EventArgs e)
        {
            var contextTwo = await HttpUtils.BaseGetAsync<DefaultKeyBean>(HttpUrl.GetWrToken);
            if (contextTwo != null && contextTwo.IsSucceed)
            {
                if (contextTwo.Result != null)
                {
                    DefaultKeyBean? tokenBean = contextTwo.Result;
                    if (tokenBean != null)
                    {
                        if (!string.IsNullOrEmpty(tokenBean.Key) && !string.IsNullOrEmpty(tokenBean.Area))
                        {
                            WrToken = Encrypt.DecryptStr(tokenBean.Key);
                            WrArea = tokenBean.Area;
                            if (LeftRecognize != null)
                            {
                                LeftRecognize.AuthorizationToken = WrToken;
                            }
                            if (RightRecognize != null)
                            {
                                RightRecognize.AuthorizationToken = WrToken;
                            }
                        }
                        else
                        {
                            // Any failure clears the cached token without touching the UI
                            // (isChangeView false), which forces the next start to fetch a token
                            // again.
                            SetDefaultToken(false, default);
                        }
                    }
                    else
                    {
                        SetDefaultToken(false, default);
                    }
                }
                else
                {
                    SetDefaultToken(false, default);
                }
            }
            else
            {
                SetDefaultToken(false, default);
            }
        }

        private void function_window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left mouse button is not down, and the empty catch
                // swallows that exception. Resetting WindowState afterwards restores a maximized
                // window to normal size.
                this.DragMove();
                this.WindowState = WindowState.Normal;
            }
            catch { }
        }

        private bool isExpand = true;
        /// <summary>
        /// Toggles a compact mode that hides both sides' headers, timers, language bars, start
        /// buttons and the settings and pin icons. The icon shown always offers the opposite
        /// action, and isExpand flips only after the UI has changed.
        /// </summary>
        private void Expand_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string uri = "";
            if (isExpand)
            {
                LeftTb.Visibility = Visibility.Hidden;
                LeftTime.Visibility = Visibility.Hidden;
                LeftBrLanCb.Visibility = Visibility.Hidden;
                LeftStart.Visibility = Visibility.Hidden;

                RightTb.Visibility = Visibility.Hidden;
                RightTime.Visibility = Visibility.Hidden;
                RightBrLanCb.Visibility = Visibility.Hidden;
                RightStart.Visibility = Visibility.Hidden;
                Setting.Visibility = Visibility.Hidden;
                Topping.Visibility = Visibility.Hidden;
                uri = AppDomain.CurrentDomain.BaseDirectory + "/image/icon_back.png";
            }
            else
            {
                LeftTb.Visibility = Visibility.Visible;
                LeftTime.Visibility = Visibility.Visible;
                LeftBrLanCb.Visibility = Visibility.Visible;
                LeftStart.Visibility = Visibility.Visible;

                RightTb.Visibility = Visibility.Visible;
                RightTime.Visibility = Visibility.Visible;
                RightBrLanCb.Visibility = Visibility.Visible;
                RightStart.Visibility = Visibility.Visible;
                Setting.Visibility = Visibility.Visible;
                Topping.Visibility = Visibility.Visible;
                uri = AppDomain.CurrentDomain.BaseDirectory + "/image/icon_expand.png";
            }
            Expand.Source = OftenUtils.GetImgBitmap(uri);
            isExpand = !isExpand;
        }

        private async void Close_Click(object sender, RoutedEventArgs e)
        {
            // Each running side gets a stop deduction (type 3), which stops its audio and
            // recognition before posting. Both are awaited before Close so the window is not
            // closed mid-request.
            if (LeftIsStart)
            {
                await LeftStartDeduction(SetDeductionJson(3, true), true, 3);
            }
            if (RightIsStart)
            {
                await RightStartDeduction(SetDeductionJson(3, false), true, 3);
            }
            this.Close();
        }

        private void Setting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the settings dialog modally with this window as its argument.
            new LiveSetWindow(this).ShowDialog();
        }

        private void Topping_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string img;
            // The icon is chosen from the Topmost state before it is toggled below, so the image
            // reflects the new state.
            if (this.Topmost)
            {
                img = AppDomain.CurrentDomain.BaseDirectory + "/image/icon5.png";
            }
            else
            {
                img = AppDomain.CurrentDomain.BaseDirectory + "/image/icon_top.png";
            }
            this.Topmost = !this.Topmost;
            Topping.Source = OftenUtils.GetImgBitmap(img);
        }

        private void Zoom_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// When this side is running, a click posts a stop deduction. Otherwise it checks login,
        /// then balance, then that output devices exist, stopping at the first failed check with a
        /// toast. Output devices are checked because this side captures playback audio.
        /// </summary>
        private async void LeftStart_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (LeftIsStart)
            {
                var json = SetDeductionJson(3, true);
                await LeftStartDeduction(json, true, 3);
            }
            else
            {
                if (!await OftenUtils.IsLoginAsync())
                {
                    OftenUtils.ShowToast("请先登录");
                    return;
                }
                if (!await OftenUtils.IsHaveMoney(4))
                {
                    OftenUtils.ShowToast("余额不足，请充值");
                    return;
                }
                if (OftenUtils.GetOutDeviceList().Count <= 0)
                {
                    OftenUtils.ShowToast("可使用音频设备为空，请检查麦克风或扬声器");
                    return;
                }
                await StartRecognize(true);
            }
        }

        /// <summary>
        /// Same flow as the left button, except that input devices are checked because this side
        /// records from the microphone.
        /// </summary>
        private async void RightStart_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (RightIsStart)
            {
                var json = SetDeductionJson(3, false);
                await RightStartDeduction(json, true, 3);
            }
            else
            {
                if (!await OftenUtils.IsLoginAsync())
                {
                    OftenUtils.ShowToast("请先登录");
                    return;
                }
                if (!await OftenUtils.IsHaveMoney(4))
                {
                    OftenUtils.ShowToast("余额不足，请充值");
                    return;
                }
                if (OftenUtils.GetInDeviceList().Count <= 0)
                {
                    OftenUtils.ShowToast("可使用音频设备为空，请检查麦克风或扬声器");
                    return;
                }
                await StartRecognize(false);
            }
        }

        /// <summary>
        /// Shared start path for either side. It clears that side's transcript, ensures a token
        /// exists, and hands over to the side's deduction method with type 1, which creates and
        /// starts the recognizer.
        /// </summary>
        private async Task StartRecognize(bool isLeft)
        {
            try
            {
                if (isLeft)
                {
                    LeftTranslateTextBeans.Clear();
                    LeftCurrentId = 1;
                }
                else
                {
                    RightTranslateTextBeans.Clear();
                    RightCurrentId = 1;
                }
                // With isStart false, both start buttons are disabled and this side's loading
                // image is shown while the token and deduction requests run.
                SetStartState(false, isLeft);
                // A cached token and area are reused. Otherwise one is fetched first, and every
                // failure branch calls SetDefaultToken(true, isLeft), which restores the button
                // and shows a network error toast.
                if (String.IsNullOrEmpty(WrToken) || String.IsNullOrEmpty(WrArea))
                {
                    var contextTwo = await HttpUtils.BaseGetAsync<DefaultKeyBean>(HttpUrl.GetWrToken);
                    if (contextTwo != null && contextTwo.IsSucceed)
                    {
                        if (contextTwo.Result != null)
                        {
                            DefaultKeyBean? tokenBean = contextTwo.Result;
                            if (tokenBean != null)
                            {
                                if (!string.IsNullOrEmpty(tokenBean.Key) && !string.IsNullOrEmpty(tokenBean.Area))
                                {
                                    WrToken = Encrypt.DecryptStr(tokenBean.Key);
                                    WrArea = tokenBean.Area;
                                    // Status 1 is built with whatever bill number the side still
                                    // holds, which is empty before the first successful start.
                                    var json = SetDeductionJson(1, isLeft);
                                    if (isLeft)
                                    {
                                        await LeftStartDeduction(json, true, 1);
                                    }
                                    else
                                    {
                                        await RightStartDeduction(json, true, 1);
                                    }
                                }
                                else
                                {
                                    SetDefaultToken(true, isLeft);
                                }
                            }
                            else
                            {
                                SetDefaultToken(true, isLeft);
                            }
                        }
                        else
                        {
                            SetDefaultToken(true, isLeft);
                        }
                    }
                    else
                    {
                        SetDefaultToken(true, isLeft);
                    }
                }
                else
                {
                    var json = SetDeductionJson(1, isLeft);
                    if (isLeft)
                    {
                        await LeftStartDeduction(json, true, 1);
                    }
                    else
                    {
                        await RightStartDeduction(json, true, 1);
                    }
                }
            }
            catch (Exception error)
            {
                // The catch restores the start button and logs the exception. When the message
                // mentions Speech.core.dll, DownloadSystemWindow is shown instead of continuing.
                SetStartState(true, isLeft);
                OftenUtils.InsertLog("开始翻译时发生异常", error.ToString());
                if (error.Message.Contains("Speech.core.dll"))
                {
                    new DownloadSystemWindow().ShowDialog();
                }
            }

        }

        /// <summary>
        /// Type 1 starts a session, type 2 is a periodic charge and type 3 stops a session. UI work
        /// goes through Dispatcher.Invoke because LeftInitTimer calls this from a background
        /// thread.
        /// </summary>
        private async Task LeftStartDeduction(string json, bool isShowLoading, int type)
        {
            if (isShowLoading)
            {
                Dispatcher.Invoke(new Action(() => { SetStartState(false, true); }));
            }
            if (type == 3)
            {
                // For type 3 translation is stopped before the post, so capture and recognition
                // end even when the request fails.
                StopTranslate(true);
            }
            var contextTwo = await HttpUtils.BasePost<string>(json, HttpUrl.Deduction);
            if (contextTwo != null && contextTwo.IsSucceed)
            {
                // A type 1 success stores the bill number and builds the recognizer.
                // StartTranslate runs only if construction did not throw, because the catch in
                // InitRecognize leaves LeftRecognize null.
                if (type == 1)
                {
                    if (contextTwo.Result != null)
                    {
                        LeftBillNumber = contextTwo.Result;
                    }
                    InitRecognize(true);
                    if (LeftRecognize != null)
                    {
                        StartTranslate(true);
                    }
                }
                else if (type == 2)
                {
                    // Tells LeftInitTimer that the last periodic charge went through, so it starts
                    // counting toward the next one.
                    LeftIsSuccess = true;
                }
            }
            else
            {
                if (contextTwo != null && contextTwo.Message != null)
                {
                    // A token error publishes an EventMain with MainType 0 and closes the window.
                    // A message containing Config.NoPoint opens the recharge dialog on the UI
                    // thread instead.
                    if (contextTwo.Message == Config.TokenError)
                    {
                        SimpleEventBus.Publish(new EventMain()
                        {
                            MainType = 0,//账号登录异常
                            IsSend = true,
                        });
                        Dispatcher.Invoke(new Action(() => { Close(); }));
                    }
                    else if (contextTwo.Message.Contains(Config.NoPoint))
                    {
                        Dispatcher.Invoke(new Action(() => { GoRechare(); }));
                    }
                }
                // A failed start restores the start button and shows a toast, and a failed
                // periodic charge stops the side. A failed stop needs nothing more here because
                // translation was already stopped above.
                if (type == 1)
                {
                    Dispatcher.Invoke(new Action(() => { SetStartState(true, true); OftenUtils.ShowToast("开始请求失败，请检查网络是否可用！"); }));
                }
                else if (type == 2)
                {
                    StopTranslate(true);
                }
            }
        }

        /// <summary>
        /// Mirror of LeftStartDeduction for the right side, using RightBillNumber, RightRecognize,
        /// RightIsSuccess and StopTranslate(false).
        /// </summary>
        private async Task RightStartDeduction(string json, bool isShowLoading, int type)
        {
            if (isShowLoading)
            {
                Dispatcher.Invoke(new Action(() => { SetStartState(false, false); }));
            }
            if (type == 3)
            {
                StopTranslate(false);
            }
            var contextTwo = await HttpUtils.BasePost<string>(json, HttpUrl.Deduction);
            if (contextTwo != null && contextTwo.IsSucceed)
            {
                if (type == 1)
                {
                    if (contextTwo.Result != null)
                    {
                        RightBillNumber = contextTwo.Result;
                    }
                    InitRecognize(false);
                    if (RightRecognize != null)
                    {
                        StartTranslate(false);
                    }
                }
                else if (type == 2)
                {
                    RightIsSuccess = true;
                }
            }
            else
            {
                if (contextTwo != null && contextTwo.Message != null)
                {
                    if (contextTwo.Message == Config.TokenError)
                    {
                        SimpleEventBus.Publish(new EventMain()
                        {
                            MainType = 0,//账号登录异常
                            IsSend = true,
                        });
                        Dispatcher.Invoke(new Action(() => { Close(); }));
                    }
                    else if (contextTwo.Message.Contains(Config.NoPoint))
                    {
                        Dispatcher.Invoke(new Action(() => { GoRechare(); }));
                    }
                }
                if (type == 1)
                {
                    Dispatcher.Invoke(new Action(() => { SetStartState(true, false); OftenUtils.ShowToast("开始请求失败，请检查网络是否可用！"); }));
                }
                else if (type == 2)
                {
                    StopTranslate(false);
                }
            }
        }

        private void GoRechare()
        {
            // Modal tips dialog; the window's flow waits until it is dismissed.
            new TipsCommonWindow(2, "提示", "余额不足，请充值", "立即充值", "", false).ShowDialog();
        }

        private void InitRecognize(bool isLeft)
        {
            if (isLeft)
            {
                // The format gives a fourteen-digit local timestamp, which names the wav file
                // under Config.AudioFilePath and is used later as the session's creation time.
                LeftCreateTime = DateTime.Now.ToString("yyyyMMddHHmmss");
                LeftAudioFilePath = Config.AudioFilePath + LeftCreateTime + "_Record.wav";
                try
                {
                    var leftConfig = SpeechTranslationConfig.FromAuthorizationToken(WrToken, WrArea);
                    leftConfig.SpeechRecognitionLanguage = LeftFromKey;
                    leftConfig.AddTargetLanguage(LeftToKey);

                    audioRecorder = new AudioRecorder(LeftAudioFilePath);
                    // The push stream expects 16 kHz, 16-bit, mono PCM. The capture's WaveFormat
                    // is set to the same values so that the bytes from DataAvailable are passed
                    // through without conversion.
                    var pushStream = AudioInputStream.CreatePushStream(AudioStreamFormat.GetWaveFormatPCM(16000, 16, 1));
                    var audioConfig = AudioConfig.FromStreamInput(pushStream);

                    LeftCapture = new WasapiLoopbackCapture();
                    LeftCapture.WaveFormat = new WaveFormat(16000, 16, 1);

                    LeftCapture.DataAvailable += (s, a) =>
                    {
                        // Only BytesRecorded bytes are copied into a new array because Write takes
                        // the whole array, and a.Buffer can be longer than the valid data.
                        byte[] by = new byte[a.BytesRecorded];
                        Buffer.BlockCopy(a.Buffer, 0, by, 0, a.BytesRecorded);
                        pushStream.Write(by);
                    };

                    // Closing the push stream when capture stops marks the end of input for the
                    // recognizer.
                    LeftCapture.RecordingStopped += (s, a) =>
                    {
                        pushStream.Close();
                    };
                    LeftRecognize = new TranslationRecognizer(leftConfig, audioConfig);
                    // The handlers are attached before StartTranslate starts continuous
                    // recognition, so no early results are missed.
                    LeftRecognize.Recognizing += LeftRecognizing;
                    LeftRecognize.Recognized += LeftRecognized;
                }
                catch (Exception error)
                {
                    // The catch stops the side, which also writes a history row, and nulls the
                    // recognizer so the caller skips StartTranslate. It then shows
                    // DownloadSystemWindow for a Speech.core.dll error, or a toast with the
                    // exception message otherwise.
                    StopTranslate(isLeft);
                    LeftRecognize = null;
                    OftenUtils.InsertLog("初始化超精时发生异常", error.ToString());
                    if (error.Message.Contains("Speech.core.dll"))
                    {
                        new DownloadSystemWindow().ShowDialog();
                    }
                    else
                    {
                        OftenUtils.ShowToast(error.Message);
                    }
                }
            }
            else
            {
                RightCreateTime = DateTime.Now.ToString("yyyyMMddHHmmss");
                RightAudioFilePath = Config.AudioFilePath + RightCreateTime + "_Record.wav";
                try
                {
                    var rightConfig = SpeechTranslationConfig.FromAuthorizationToken(WrToken, WrArea);
                    rightConfig.SpeechRecognitionLanguage = RightFromKey;
                    rightConfig.AddTargetLanguage(RightToKey);

                    // The file recorder and the recognizer read the microphone separately:
                    // MicrophoneRecorder writes to RightAudioFilePath while the recognizer uses
                    // the default microphone input.
                    microphoneRecorder = new MicrophoneRecorder(RightAudioFilePath, 16000, 1);
                    var audioConfig = AudioConfig.FromDefaultMicrophoneInput();
                    RightRecognize = new TranslationRecognizer(rightConfig, audioConfig);
                    RightRecognize.Recognizing += RightRecognizing;
                    RightRecognize.Recognized += RightRecognized;
                }
                catch (Exception error)
                {
                    StopTranslate(isLeft);
                    RightRecognize = null;
                    OftenUtils.InsertLog("初始化超精时发生异常", error.ToString());
                    if (error.Message.Contains("Speech.core.dll"))
                    {
                        new DownloadSystemWindow().ShowDialog();
                    }
                    else
                    {
                        OftenUtils.ShowToast(error.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Interim result handler. The loop keeps the last translation, and since only one target
        /// language is added that is the single entry. The row with the current id is overwritten
        /// with isLast false, so nothing is written to the database. Dispatcher.Invoke is used
        /// because the SDK can raise this event off the UI thread.
        /// </summary>
        private void LeftRecognizing(object? sender, TranslationRecognitionEventArgs e)
        {
            string originalS = e.Result.Text;
            if (!String.IsNullOrEmpty(LeftSpokesman))
            {
                originalS = LeftSpokesman + "：" + originalS;
            }
            string translateS = "";
            foreach (var element in e.Result.Translations)
            {
                translateS = element.Value;
            }
            Dispatcher.Invoke(new Action(() => { AddListData(LeftCurrentId, originalS, translateS, false, true); LeftScrollViewer.ScrollToEnd(); }));
        }

        /// <summary>
        /// Final result handler. It takes the first translation and finalizes the current row only
        /// when both texts are non-empty, then advances the id; for example, interim updates to row
        /// 3 end in a final row 3, and the next interim creates row 4. With a speaker name set,
        /// originalS is never empty, so only the translation decides.
        /// </summary>
        private void LeftRecognized(object? sender, TranslationRecognitionEventArgs e)
        {
            string originalS = e.Result.Text;
            if (!String.IsNullOrEmpty(LeftSpokesman))
            {
                originalS = LeftSpokesman + "：" + originalS;
            }
            string translateS = "";
            foreach (var element in e.Result.Translations)
            {
                translateS = element.Value;
                break;
            }
            Dispatcher.Invoke(new Action(() =>
            {
                // When the check fails, the id stays the same and the leftover interim row is
                // overwritten by the next utterance's results.
                if (!String.IsNullOrEmpty(originalS) && !String.IsNullOrEmpty(translateS))
                {
                    AddListData(LeftCurrentId, originalS, translateS, true, true);
                    LeftCurrentId++;
                }
                LeftScrollViewer.ScrollToEnd();
            }));
        }

        /// <summary>
        /// Right-side interim handler; it behaves like LeftRecognizing but uses RightSpokesman,
        /// RightCurrentId and RightScrollViewer.
        /// </summary>
        private void RightRecognizing(object? sender, TranslationRecognitionEventArgs e)
        {
            string originalS = e.Result.Text;
            if (!String.IsNullOrEmpty(RightSpokesman))
            {
                originalS = RightSpokesman + "：" + originalS;
            }
            string translateS = "";
            foreach (var element in e.Result.Translations)
            {
                translateS = element.Value;
            }
            Dispatcher.Invoke(new Action(() => { AddListData(RightCurrentId, originalS, translateS, false, false); RightScrollViewer.ScrollToEnd(); }));
        }

        /// <summary>
        /// Right-side final handler; it behaves like LeftRecognized and advances RightCurrentId
        /// only when both texts are present.
        /// </summary>
        private void RightRecognized(object? sender, TranslationRecognitionEventArgs e)
        {
            string originalS = e.Result.Text;
            if (!String.IsNullOrEmpty(RightSpokesman))
            {
                originalS = RightSpokesman + "：" + originalS;
            }
            string translateS = "";
            foreach (var element in e.Result.Translations)
            {
                translateS = element.Value;
                break;
            }
            Dispatcher.Invoke(new Action(() =>
            {
                if (!String.IsNullOrEmpty(originalS) && !String.IsNullOrEmpty(translateS))
                {
                    AddListData(RightCurrentId, originalS, translateS, true, false);
                    RightCurrentId++;
                }
                RightScrollViewer.ScrollToEnd();
            }));
        }

        /// <summary>
        /// Updates the row with a matching id or creates one using the side's current font size,
        /// brushes and caption flags. A final result (isLast) is also inserted into the history
        /// list with the current time and the session's creation time. The method is async void, so
        /// callers continue without waiting for the insert.
        /// </summary>
        private async void AddListData(int id, string OriginalText, string TranslateText, bool isLast, bool isLeft)
        {
            string createTime;
            if (isLeft)
            {
                TranslateTextBean? translateTextBean = LeftTranslateTextBeans.FirstOrDefault(i => i.Id == id);
                if (translateTextBean != null)
                {
                    translateTextBean.OriginalText = OriginalText;
                    translateTextBean.TranslateText = TranslateText;
                }
                else
                {
                    LeftTranslateTextBeans.Add(new TranslateTextBean(id, OriginalText, TranslateText, LeftFontSize, LeftFontSize, LeftOriginalBrush, LeftTranslationBrush, LeftIsVisibleOriginal, LeftIsVisibleTranslate));
                }
                createTime = LeftCreateTime;
            }
            else
            {
                TranslateTextBean? translateTextBean = RightTranslateTextBeans.FirstOrDefault(i => i.Id == id);
                if (translateTextBean != null)
                {
                    translateTextBean.OriginalText = OriginalText;
                    translateTextBean.TranslateText = TranslateText;
                }
                else
                {
                    RightTranslateTextBeans.Add(new TranslateTextBean(id, OriginalText, TranslateText, RightFontSize, RightFontSize, RightOriginalBrush, RightTranslationBrush, RightIsVisibleOriginal, RightIsVisibleTranslate));
                }
                createTime = RightCreateTime;
            }
            if (isLast)
            {
                string updateTime = DateTime.Now.ToString("yyyyMMddHHmmss");
                await FentaLia.Sqlite.HistoryListManager.Instance.InsertData(updateTime, createTime, OriginalText, TranslateText);
            }
        }

        /// <summary>
        /// Periodic charge loop, one iteration per second while LeftIsStart holds. Because the
        /// lambda is async, after the first awaited post the loop continues on thread-pool threads
        /// instead of this Thread.
        /// </summary>
        private void LeftInitTimer()
        {
            int count = 0;
            LeftWaitTimes = 0;
            LeftIsSuccess = false;
            Thread thread = new Thread(async () =>
            {
                while (LeftIsStart)
                {
                    count++;
                    // The first periodic charge is posted on the tenth iteration. count keeps
                    // rising afterwards, so this branch runs only once per session.
                    if (count == 10)
                    {
                        var json = SetDeductionJson(2, true);
                        await LeftStartDeduction(json, false, 2);
                    }
                    else if (LeftIsSuccess)
                    {
                        LeftWaitTimes++;
                        if (LeftWaitTimes == 9)
                        {
                            LeftWaitTimes = 0;
                            LeftIsSuccess = false;
                            var json = SetDeductionJson(2, true);
                            await LeftStartDeduction(json, false, 2);
                        }
                    }
                    Thread.Sleep(1000);
                }
            });
            thread.Start();
        }

        /// <summary>
        /// Display loop that writes elapsed seconds to LeftTime once per second while LeftIsStart
        /// holds. The lambda captures count, so the text shows its value at the moment the
        /// dispatcher runs the update.
        /// </summary>
        private void LeftShowTimer()
        {
            int count = 0;
            Thread thread = new Thread(() =>
            {
                while (LeftIsStart)
                {
                    count++;
                    Dispatcher.Invoke(new Action(() => { LeftTime.Text = count.ToString() + "s"; }));
                    // Every tenth second the history row is updated, so the stored total time is
                    // refreshed during a session and not only when it stops.
                    if (IsDivisibleBy10(count))
                    {
                        AddHistory(true);
                    }
                    Thread.Sleep(1000);
                }
            });
            thread.Start();
        }

        /// <summary>
        /// Right-side periodic charge loop, with the same timing as LeftInitTimer and driven by
        /// RightIsStart and RightIsSuccess.
        /// </summary>
        private void RightInitTimer()
        {
            int count = 0;
            RightWaitTimes = 0;
            RightIsSuccess = false;
            Thread thread = new Thread(async () =>
            {
                while (RightIsStart)
                {
                    count++;
                    if (count == 10)
                    {
                        var json = SetDeductionJson(2, false);
                        await RightStartDeduction(json, false, 2);
                    }
                    else if (RightIsSuccess)
                    {
                        RightWaitTimes++;
                        if (RightWaitTimes == 9)
                        {
                            RightWaitTimes = 0;
                            RightIsSuccess = false;
                            var json = SetDeductionJson(2, false);
                            await RightStartDeduction(json, false, 2);
                        }
                    }
                    Thread.Sleep(1000);
                }
            });
            thread.Start();
        }

        /// <summary>
        /// Right-side elapsed-time loop; it updates RightTime each second and the right history row
        /// every tenth second.
        /// </summary>
        private void RightShowTimer()
        {
            int count = 0;
            Thread thread = new Thread(() =>
            {
                while (RightIsStart)
                {
                    count++;
                    Dispatcher.Invoke(new Action(() => { RightTime.Text = count.ToString() + "s"; }));
                    if (IsDivisibleBy10(count))
                    {
                        AddHistory(false);
                    }
                    Thread.Sleep(1000);
                }
            });
            thread.Start();
        }

        /// <summary>
        /// For example, 20 gives true and 25 gives false; ShowTimer uses this to decide when to
        /// write history.
        /// </summary>
        static bool IsDivisibleBy10(int num)
        {
            return (num % 10 == 0);
        }

        private async void StartTranslate(bool isLeft)
        {
            // The chosen languages are saved at every successful start, so InitLan restores them
            // the next time the window opens.
            SaveLan(isLeft);
            if (isLeft)
            {
                audioRecorder?.Start();
                LeftCapture?.StartRecording();
                if (LeftRecognize != null)
                {
                    await LeftRecognize.StartContinuousRecognitionAsync();
                }
                // The flag must be true before the timers start, because each timer loop tests it
                // on entry and would exit at once otherwise.
                LeftIsStart = true;

                LeftShowTimer();
                LeftInitTimer();
            }
            else
            {
                microphoneRecorder?.Start();
                if (RightRecognize != null)
                {
                    await RightRecognize.StartContinuousRecognitionAsync();
                }
                RightIsStart = true;

                RightShowTimer();
                RightInitTimer();
            }
            // On the UI thread this re-enables the start buttons, switches this side's button to
            // its running colors and disables the language controls, Setting, Zoom and Close.
            await Dispatcher.InvokeAsync(new Action(() =>
            {
                SetStartState(true, isLeft);
                SetStartBg(true, isLeft);
                SetButtonState(false, isLeft);
            }));
        }

        /// <summary>
        /// Stops the recorder, the capture (left only) and continuous recognition, then clears the
        /// running flag, which ends both timer loops. It is also called from failure paths, where
        /// some of these objects may be null.
        /// </summary>
        private async void StopTranslate(bool isLeft)
        {
            if (isLeft)
            {
                audioRecorder?.Stop();
                LeftCapture?.StopRecording();
                if (LeftRecognize != null)
                {
                    await LeftRecognize.StopContinuousRecognitionAsync();
                }
                LeftIsStart = false;
            }
            else
            {
                microphoneRecorder?.Stop();
                if (RightRecognize != null)
                {
                    await RightRecognize.StopContinuousRecognitionAsync();
                }
                RightIsStart = false;
            }
            // AddHistory reads the elapsed-time text synchronously before its first await, so the
            // stored total is the final value and not the "0s" set below.
            AddHistory(isLeft);
            await Dispatcher.InvokeAsync(new Action(() =>
            {
                SetStartState(true, isLeft);
                SetStartBg(false, isLeft);
                SetButtonState(true, isLeft);
                if (isLeft)
                {
                    LeftTime.Text = "0s";
                }
                else
                {
                    RightTime.Text = "0s";
                }
            }));
        }

        /// <summary>
        /// The request body always carries Config.SuperType, the given status and the side's bill
        /// number; a first start therefore sends status 1 with an empty "no".
        /// </summary>
        private string SetDeductionJson(int status, bool isLeft)
        {
            string no;
            if (isLeft)
            {
                no = LeftBillNumber;
            }
            else
            {
                no = RightBillNumber;
            }
            var jsonObj = new JsonObject{{"type", Config.SuperType},
                                 {"status", status},
                                 {"no", no}};
            return jsonObj.ToString();
        }

        private void SetDefaultToken(bool isChangeView, bool isLeft)
        {
            // Clearing both values makes the next StartRecognize or token tick request a fresh
            // token.
            WrToken = "";
            WrArea = "";
            if (isChangeView)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    SetStartState(true, isLeft);
                    OftenUtils.ShowToast("网络异常，服务连接失败！");
                }));
            }
        }

        /// <summary>
        /// Both start buttons' IsEnabled are set together, so while one side is busy the other
        /// cannot be clicked. Only the given side's loading image and label are toggled.
        /// </summary>
        private void SetStartState(bool isStart, bool isLeft)
        {
            LeftStart.IsEnabled = isStart;
            RightStart.IsEnabled = isStart;
            if (isLeft)
            {
                if (isStart)
                {
                    LeftGifImage.Visibility = Visibility.Hidden;
                    LeftTbStart.Visibility = Visibility.Visible;
                }
                else
                {
                    LeftGifImage.Visibility = Visibility.Visible;
                    LeftTbStart.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                if (isStart)
                {
                    RightGifImage.Visibility = Visibility.Hidden;
                    RightTbStart.Visibility = Visibility.Visible;
                }
                else
                {
                    RightGifImage.Visibility = Visibility.Visible;
                    RightTbStart.Visibility = Visibility.Hidden;
                }
            }
        }

        private void SetStartBg(bool isStart, bool isLeft)
        {
            if (isLeft)
            {
                // The running state shows the pause label in white on an orange background, and
                // the stopped state shows the start label in dark text on white.
                if (isStart)
                {
                    LeftStart.Background = OftenUtils.GetColorBrush("#EC7A27");
                    LeftTbStart.Text = "暂停";
                    LeftTbStart.Foreground = OftenUtils.GetColorBrush("#FFFFFF");
                }
                else
                {
                    LeftStart.Background = OftenUtils.GetColorBrush("#FFFFFF");
                    LeftTbStart.Text = "开始";
                    LeftTbStart.Foreground = OftenUtils.GetColorBrush("#E6000000");
                }
            }
            else
            {
                if (isStart)
                {
                    RightStart.Background = OftenUtils.GetColorBrush("#EC7A27");
                    RightTbStart.Text = "暂停";
                    RightTbStart.Foreground = OftenUtils.GetColorBrush("#FFFFFF");
                }
                else
                {
                    RightStart.Background = OftenUtils.GetColorBrush("#FFFFFF");
                    RightTbStart.Text = "开始";
                    RightTbStart.Foreground = OftenUtils.GetColorBrush("#E6000000");
                }
            }
        }

        /// <summary>
        /// Enables or disables the given side's language controls together with the shared Setting,
        /// Zoom and Close controls.
        /// </summary>
        private void SetButtonState(bool state, bool isLeft)
        {
            if (isLeft)
            {
                LeftSouceLan.IsEnabled = state;
                LeftChange.IsEnabled = state;
                LeftTargetLan.IsEnabled = state;
            }
            else
            {
                RightSouceLan.IsEnabled = state;
                RightChange.IsEnabled = state;
                RightTargetLan.IsEnabled = state;
            }
            Setting.IsEnabled = state;
            Zoom.IsEnabled = state;
            Close.IsEnabled = state;
        }

        /// <summary>
        /// Both saved setting records are read on the thread pool and applied on the UI thread
        /// after the await. Only the left record sets the window-wide background and list layout;
        /// the right record styles its own rows only.
        /// </summary>
        private async void InitSetting()
        {
            LiveSetBean? LeftLiveSetBean = null;
            LiveSetBean? RightliveSetBean = null;
            await Task.Run(() =>
            {
                LeftLiveSetBean = LiveSetManager.Instance.GetData(Config.LeftLiveType);
                RightliveSetBean = LiveSetManager.Instance.GetData(Config.RightLiveType);
            });
            if (LeftLiveSetBean != null)
            {
                SetBackground(LeftLiveSetBean.DefaultBackroud);
                SetListArrange(LeftLiveSetBean.Arrange);
                SetFontSize(LeftLiveSetBean.FontSize, true);
                SetOriginalBrush(LeftLiveSetBean.OriginalColor, true);
                SetTranslationBrush(LeftLiveSetBean.TranslationColor, true);
                SetCaptionsType(LeftLiveSetBean.CaptionsType, true);
                SetSpokesman(LeftLiveSetBean.Spokesman, true);
            }
            if (RightliveSetBean != null)
            {
                SetFontSize(RightliveSetBean.FontSize, false);
                SetOriginalBrush(RightliveSetBean.OriginalColor, false);
                SetTranslationBrush(RightliveSetBean.TranslationColor, false);
                SetCaptionsType(RightliveSetBean.CaptionsType, false);
                SetSpokesman(RightliveSetBean.Spokesman, false);
            }
        }
        /// <summary>
        /// 字体大小
        /// </summary>
        public void SetFontSize(int FontSize, bool isLeft)
        {
            // Affects only rows created afterwards, because AddListData passes the size to the
            // TranslateTextBean constructor; existing rows keep their size.
            if (isLeft)
            {
                LeftFontSize = FontSize;
            }
            else
            {
                RightFontSize = FontSize;
            }
        }
        /// <summary>
        /// 原文颜色
        /// </summary>
        public void SetOriginalBrush(int BrushType, bool isLeft)
        {
            if (isLeft)
            {
                // The integer type is mapped to a brush by OftenUtils.GetColorBrush, and the
                // result is used for rows added after this call.
                LeftOriginalBrush = OftenUtils.GetColorBrush(BrushType);
            }
            else
            {
                RightOriginalBrush = OftenUtils.GetColorBrush(BrushType);
            }
        }
        /// <summary>
        /// 译文颜色
        /// </summary>
        public void SetTranslationBrush(int BrushType, bool isLeft)
        {
            if (isLeft)
            {
                // Same mapping as SetOriginalBrush, applied to translated text in new rows.
                LeftTranslationBrush = OftenUtils.GetColorBrush(BrushType);
            }
            else
            {
                RightTranslationBrush = OftenUtils.GetColorBrush(BrushType);
            }
        }

        public void SetCaptionsType(int CaptionsType, bool isLeft)
        {
            if (isLeft)
            {
                // A value of 1 shows the original only and 2 shows the translation only; any other
                // value shows both. The flags are read when new rows are created.
                if (CaptionsType == 1)
                {
                    LeftIsVisibleOriginal = true;
                    LeftIsVisibleTranslate = false;
                }
                else if (CaptionsType == 2)
                {
                    LeftIsVisibleOriginal = false;
                    LeftIsVisibleTranslate = true;
                }
                else
                {
                    LeftIsVisibleOriginal = true;
                    LeftIsVisibleTranslate = true;
                }
            }
            else
            {
                if (CaptionsType == 1)
                {
                    RightIsVisibleOriginal = true;
                    RightIsVisibleTranslate = false;
                }
                else if (CaptionsType == 2)
                {
                    RightIsVisibleOriginal = false;
                    RightIsVisibleTranslate = true;
                }
                else
                {
                    RightIsVisibleOriginal = true;
                    RightIsVisibleTranslate = true;
                }
            }
        }

        public void SetBackground(int BackgroundType)
        {
            string? colourStr;
            // A value of 1 gives #B3000000, which is black with alpha 0xB3 (179 of 255, about 70%
            // opaque); any other value gives opaque black.
            if (BackgroundType == 1)
            {
                colourStr = "#B3000000";
            }
            else
            {
                colourStr = "#000000";
            }
            TopBorder.Background = new BrushConverter().ConvertFromString(colourStr) as Brush;
        }

        public void SetSpokesman(string name, bool isLeft)
        {
            if (isLeft)
            {
                // An empty name turns the prefix off, because the recognition handlers check with
                // IsNullOrEmpty.
                LeftSpokesman = name;
            }
            else
            {
                RightSpokesman = name;
            }
        }

        public void SetListArrange(int ArrangeType)
        {
            // A value of 1 places the two lists side by side in equal star columns, and any other
            // value stacks them in equal rows. Both definition collections are cleared first so
            // repeated calls can switch layouts without leftover definitions.
            bool arrange = ArrangeType == 1;
            ChangeGrid.ColumnDefinitions.Clear();
            ChangeGrid.RowDefinitions.Clear();
            if (arrange)
            {
                ChangeGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                ChangeGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                // Inner margins of 4 leave an 8-pixel gap between the columns, and the outer edges
                // keep 16.
                LeftScrollViewer.Margin = new Thickness(16, 0, 4, 0);
                RightScrollViewer.Margin = new Thickness(4, 0, 16, 0);
                Grid.SetColumn(LeftScrollViewer, 0);
                Grid.SetColumn(RightScrollViewer, 1);
            }
            else
            {
                ChangeGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                ChangeGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                LeftScrollViewer.Margin = new Thickness(16, 0, 16, 0);
                RightScrollViewer.Margin = new Thickness(16, 0, 16, 0);
                Grid.SetRow(LeftScrollViewer, 0);
                Grid.SetRow(RightScrollViewer, 1);
            }
            ChangeGrid.UpdateLayout();
        }

        /// <summary>
        /// Saves the combo boxes' display text and keys under Contants.LiveInterview and the side's
        /// type. InitLan reads the same record back with GetDataById and the same type.
        /// </summary>
        private async void SaveLan(bool isLeft)
        {
            if (isLeft)
            {
                string sourceName = LeftSouceLan.Text;
                string targetName = LeftTargetLan.Text;
                await LanRecordsManager.Instance.UpdateData(sourceName, LeftFromKey, targetName, LeftToKey, "", Contants.LiveInterview, Config.LeftLiveType);
            }
            else
            {
                string sourceName = RightSouceLan.Text;
                string targetName = RightTargetLan.Text;
                await LanRecordsManager.Instance.UpdateData(sourceName, RightFromKey, targetName, RightToKey, "", Contants.LiveInterview, Config.RightLiveType);
            }
        }

        /// <summary>
        /// 插入历史记录
        /// </summary>
        private async void AddHistory(bool isLeft)
        {
            // Each side builds a name from Contants.LiveInterview, its own side tag and the
            // current timestamp. The elapsed-time text is read through Dispatcher.Invoke because
            // the ShowTimer threads call this method.
            string totalTime = "";
            string fileName;
            int type;
            string createTime;
            string filePath;
            if (isLeft)
            {
                fileName = Contants.LiveInterview + "(对方)" + DateTime.Now.ToString("yyyyMMddHHmmss");
                type = Config.LeftLiveType;
                createTime = LeftCreateTime;
                filePath = LeftAudioFilePath;
                Dispatcher.Invoke(new Action(() =>
                {
                    totalTime = LeftTime.Text;
                }));
            }
            else
            {
                fileName = Contants.LiveInterview + "(我方)" + DateTime.Now.ToString("yyyyMMddHHmmss");
                type = Config.RightLiveType;
                createTime = RightCreateTime;
                filePath = RightAudioFilePath;
                Dispatcher.Invoke(new Action(() =>
                {
                    totalTime = RightTime.Text;
                }));
            }
            try
            {
                // This runs every ten seconds and once on stop with the same session creation
                // time. Exceptions are logged rather than rethrown, which matters because an
                // exception escaping an async void method is not caught by any caller.
                await HistoryManager.Instance.UpdateData(createTime, totalTime, DateTime.Now.ToString("yyyyMMddHHmmss"), filePath, fileName, type);
            }
            catch (Exception error)
            {
                OftenUtils.InsertLog("插入历史记录失败", error.ToString());
            }
        }
    }

}
