/*
 * Runs a single-instance WPF window that does live speech translation with the Speech SDK's
 * TranslationRecognizer, fed either by the default microphone or by system audio captured through
 * NAudio's WASAPI loopback and pushed into a 16 kHz, 16-bit mono stream. The Start button first
 * checks login, balance and audio devices, then fetches and decrypts a token from the backend,
 * builds the recognizer, and posts a status-1 "deduction" whose bill number comes back before
 * capture, timers and recognition begin. While a session runs, a one-second background loop counts
 * seconds and posts periodic status-2 deductions, a dispatcher timer replaces the token every
 * eight minutes, and recognizer events upsert rows in the bound list and store finished sentences
 * in history. IsStart and IsRecording together decide whether Start begins, pauses or resumes, and
 * how Stop or Close finishes. Each recognition step runs only when the selected mode is not the
 * High one.
 */
using Microsoft.CognitiveServices.Speech.Audio;
using Microsoft.CognitiveServices.Speech.Translation;
using Microsoft.CognitiveServices.Speech;
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using System.Text.Json.Nodes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WpfAppTest.Model;
using WpfAppTest;
using System.Collections.ObjectModel;
using System.Windows.Media;
using NAudio.Wave;
using WpfAppTest.Common;
using WpfAppTest.HttpUtis;
using WpfAppTest.dialog;
using Application = System.Windows.Application;
using Contant = WpfAppTest.Contant;
using FentaLia.Common;
using FentaLia.Model;
using FentaLia.Utils;

namespace FentaLia.window
{
    /// <summary>
    /// SiFunctionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SiFunctionWindow : Window
    {
        /// <summary>
        /// The one open window, or null; ShowWindow reads it and the Closed handler clears it.
        /// </summary>
        private static SiFunctionWindow? _instance;
        /// <summary>
        /// Builds and shows the window on the first call; later calls restore a minimized window
        /// and bring it forward instead of opening a second one.
        /// </summary>
        public static void ShowWindow()
        {
            if (_instance == null)
            {
                _instance = new SiFunctionWindow();
                // Clearing the field on close lets the next ShowWindow build a new window rather
                // than reuse the closed one.
                _instance.Closed += (s, e) => { _instance = null; };
                _instance.Show();
            }
            else
            {
                if (_instance.WindowState == WindowState.Minimized)
                {
                    _instance.WindowState = WindowState.Normal;
                }
                _instance.Activate();
            }
        }

        /// <summary>
        /// IsRecording is true while audio is being captured and recognized, and false while paused
        /// or idle.
        /// </summary>
        private bool IsRecording = false;
        /// <summary>
        /// IsStart is true from StartSuperTranslate until StopSuperTranslate. Together with
        /// IsRecording: false/false is idle, true/true is running, true/false is paused.
        /// </summary>
        private bool IsStart = false;
        /// <summary>
        /// Bound to LbContent in InitView; AddData adds or updates rows in place, so the list
        /// refreshes without rebinding.
        /// </summary>
        private ObservableCollection<TranslateTextBean> TranslateTextBeans = new ObservableCollection<TranslateTextBean>();
        /// <summary>
        /// Holds the Name of the selected mode item; every branch compares it with Contants.High to
        /// pick the High or Super path.
        /// </summary>
        private string ModeName = Contant.Contants.High;
        private DispatcherTimer? TokenTimer;
        /// <summary>
        /// Super-mode language state: each Key is the code given to the recognizer (source) or as
        /// target, and each Tkey holds the item's ChangeValue, which the swap button uses as the
        /// counterpart code.
        /// </summary>
        private string FromNameSuper = "英语（美国）";
        private string FromKeySuper = "en-US";
        private string FromTkeySuper = "en";
        private string ToNameSuper = "简体中文";
        private string ToKeySuper = "zh-Hans";
        private string ToTkeySuper = "zh-CN";
        /// <summary>
        /// High-mode language state, filled from CheckBoxItem selections, which carry no
        /// ChangeValue.
        /// </summary>
        private string FromNameHigh = "英语";
        private string FromKeyHigh = "en";
        private string ToNameHigh = "简体中文";
        private string ToKeyHigh = "zh";
        /// <summary>
        /// Returned by a successful status-1 deduction and sent as "no" in every later deduction
        /// body; empty until the first one succeeds.
        /// </summary>
        private string BillNumber = "";
        /// <summary>
        /// Set in StartSuperTranslate: the recording goes to Config.AudioFilePath + CreateTime +
        /// "_Record.wav", and CreateTime also keys the history rows of the session.
        /// </summary>
        private string AudioFilePath = "";
        private string CreateTime = "";
        /// <summary>
        /// TimeCts stops the one-second loop. TimeCount is the total of seconds in the session and
        /// is reset only in StartSuperTranslate, so it keeps growing across pause and resume.
        /// IsSuccess and WaitTimes set the pace of status-2 deductions.
        /// </summary>
        private CancellationTokenSource? TimeCts;
        private int TimeCount = 0;
        private bool IsSuccess = false;
        private int WaitTimes = 0;
        /// <summary>
        /// Decrypted authorization token and region for SpeechTranslationConfig; TokenError empties
        /// both.
        /// </summary>
        private string WrToken = "";
        private string WrArea = "";
        /// <summary>
        /// Built in InitSuperTranslate and reused for start, pause, resume and stop of continuous
        /// recognition.
        /// </summary>
        private TranslationRecognizer? TranReco;
        private string timeId = "";
        /// <summary>
        /// Id of the row currently being filled by partial results; it is incremented after each
        /// final result, so the next partial starts a new row.
        /// </summary>
        int TranslationId = 1;
        AudioRecorder? audioRecorder;
        MicrophoneRecorder? microphoneRecorder;
        /// <summary>
        /// Created only for system-audio sessions; its DataAvailable handler writes into the
        /// recognizer's push stream. StopSuperTranslate nulls it so the next session builds a new
        /// one.
        /// </summary>
        WasapiLoopbackCapture? recordCapture;
        /// <summary>
        /// Copied into each new row by AddData; SetCaptionsType sets them from the stored caption
        /// setting.
        /// </summary>
        bool IsVisibleOriginal = false;
        bool IsVisibleTranslate = false;
        bool IsExpand = false;
        /// <summary>
        /// Latest partial text not yet confirmed by a final result; AddCenterData stores it when
        /// recognition is paused or stopped, so the text isn't lost.
        /// </summary>
        string CenterOriginalText = "";
        string CenterTranslateText = "";

        public SiFunctionWindow()
        {
            InitializeComponent();
            InitView();
        }

        /// <summary>
        /// Binds the list, shows the version, puts the buttons into the idle state, then loads the
        /// mode, the language lists, the device label and the caption flags.
        /// </summary>
        private void InitView()
        {
            LbContent.ItemsSource = TranslateTextBeans;
            TbVersion.Text = string.Concat("译妙蛙翻译官：V", SettingTagUtils.GetKeyValue(Config.Version));
            SetStartState(0); 
            SetDescState();
            InitModel();
            InitLan();
            SetDeviceName();
            SetCaptionsType();
        }

        /// <summary>
        /// Restores the mode saved under Config.IsHigh by value; with nothing saved it selects the
        /// second item.
        /// </summary>
        private void InitModel()
        {
            CbMode.ItemsSource = OftenUtils.getModeList();
            CbMode.SelectedValuePath = "Value";
            CbMode.DisplayMemberPath = "Name";
            string type = SettingTagUtils.GetKeyValue(Config.IsHigh);
            if (string.IsNullOrEmpty(type))
            {
                CbMode.SelectedIndex = 1;
            }
            else
            {
                CbMode.SelectedValue = type;
            }
        }

        /// <summary>
        /// Reads the saved language record for the current mode on a worker thread, then fills both
        /// combos and selects the saved keys, falling back to the field defaults when no record
        /// exists. High mode uses one list for both sides; Super mode uses separate source and
        /// target lists. Setting SelectedValue runs the SelectionChanged handlers, which copy the
        /// chosen item's name and codes back into the fields.
        /// </summary>
        private async void InitLan() 
        {
            LanRecordsBean? bean = null;
            if (ModeName == Contant.Contants.High)
            {
                // The database read runs off the UI thread. The method is started from the UI
                // thread, so the code after the await resumes there and may touch the combos.
                await Task.Run(() =>
                {
                    bean = LanRecordsManager.Instance!.GetDataById(Config.HighType);
                });
                CbSouceLan.ItemsSource = OftenUtils.getHighToList();
                CbSouceLan.SelectedValuePath = "Value";
                CbSouceLan.DisplayMemberPath = "Name";
                CbTargetLan.ItemsSource = OftenUtils.getHighToList();
                CbTargetLan.SelectedValuePath = "Value";
                CbTargetLan.DisplayMemberPath = "Name";
                if (bean != null)
                {
                    FromKeyHigh = bean!.FromKey;
                    ToKeyHigh = bean!.ToKey;
                }
                CbSouceLan.SelectedValue = FromKeyHigh;
                CbTargetLan.SelectedValue = ToKeyHigh;
            }
            else 
            {
                await Task.Run(() =>
                {
                    bean = LanRecordsManager.Instance!.GetDataById(Config.SuperType);
                });
                CbSouceLan.ItemsSource = OftenUtils.getSuperFromList();
                CbSouceLan.SelectedValuePath = "Value";
                CbSouceLan.DisplayMemberPath = "Name";
                CbTargetLan.ItemsSource = OftenUtils.getSuperToList();
                CbTargetLan.SelectedValuePath = "Value";
                CbTargetLan.DisplayMemberPath = "Name";
                if (bean != null) 
                {
                    FromKeySuper = bean!.FromKey;
                    ToKeySuper = bean!.ToKey;
                }
                CbSouceLan.SelectedValue = FromKeySuper;
                CbTargetLan.SelectedValue = ToKeySuper;
            }
        }

        /// <summary>
        /// WPF's DragMove throws when the left button isn't pressed; the empty catch keeps that
        /// from reaching the UI.
        /// </summary>
        private void BdTop_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
                WindowState = WindowState.Normal;
            }
            catch
            {}
        }

        /// <summary>
        /// Toggles the toolbar controls. IsExpand starts false, so the first click shows them with
        /// the expand icon and sets IsExpand to true. Hidden rather than Collapsed keeps their
        /// layout space, so the window doesn't reflow.
        /// </summary>
        private void IgExpand_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string iconPath;
            Visibility visibility;
            if (IsExpand)
            {
                iconPath = AppDomain.CurrentDomain.BaseDirectory + "/image/icon_back.png";
                visibility = Visibility.Hidden;
            }
            else
            {
                iconPath = AppDomain.CurrentDomain.BaseDirectory + "/image/icon_expand.png";
                visibility = Visibility.Visible;
            }
            TbDevice.Visibility = visibility;
            TbTime.Visibility = visibility;
            BrLan.Visibility = visibility;
            BrMode.Visibility = visibility;
            BrStart.Visibility = visibility;
            BrStop.Visibility = visibility;
            IgMeet.Visibility = visibility;
            IgShare.Visibility = visibility;
            IgRechare.Visibility = visibility;
            IgUser.Visibility = visibility;
            IgSet.Visibility = visibility;
            IgTopping.Visibility = visibility;
            IgExpand.Source = OftenUtils.GetImgBitmap(iconPath);
            IsExpand = !IsExpand;
        }

        /// <summary>
        /// High mode expects CheckBoxItem entries and Super mode LanSuperBean entries; a selection
        /// of any other type leaves the fields unchanged.
        /// </summary>
        private void CbSouceLan_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ModeName == Contant.Contants.High)
            {
                if (CbSouceLan.SelectedItem is CheckBoxItem item)
                {
                    FromNameHigh = item.Name;
                    FromKeyHigh = item.Value;
                }
            }
            else
            {
                if (CbSouceLan.SelectedItem is LanSuperBean item)
                {
                    FromNameSuper = item.Name;
                    FromKeySuper = item.Value;
                    FromTkeySuper = item.ChangeValue;
                }
            }
        }

        /// <summary>
        /// Swaps source and target. In High mode the keys are simply exchanged. In Super mode each
        /// side takes the other side's counterpart code: with en-US/en as source and zh-Hans/zh-CN
        /// as target, FromKeySuper becomes zh-CN, FromTkeySuper zh-Hans, ToKeySuper en and
        /// ToTkeySuper en-US.
        /// </summary>
        private void IgChange_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (ModeName == Contant.Contants.High)
            {
                string sourceNameH = FromKeyHigh;
                string targetNameH = ToKeyHigh;
                FromKeyHigh = targetNameH;
                ToKeyHigh = sourceNameH;
                CbSouceLan.SelectedValue = FromKeyHigh;
                CbTargetLan.SelectedValue = ToKeyHigh;
            }
            else 
            {
                // An empty code means the current pair has no counterpart mapping, so the swap is
                // refused and the user is asked to pick by hand.
                if (string.IsNullOrEmpty(FromKeySuper) || string.IsNullOrEmpty(FromTkeySuper) || string.IsNullOrEmpty(ToKeySuper) || string.IsNullOrEmpty(ToTkeySuper)) 
                {
                    OftenUtils.ShowToast("暂不支持该语言的快捷切换，请手动切换");
                    return;
                }
                string fkey = FromKeySuper;
                string ftkey = FromTkeySuper;
                string tkey = ToKeySuper;
                string ttkey = ToTkeySuper;
                FromKeySuper = ttkey;
                FromTkeySuper = tkey;
                ToKeySuper = ftkey;
                ToTkeySuper = fkey;
                // Selecting by value runs the SelectionChanged handlers, which overwrite the names
                // and codes from the matched items.
                CbSouceLan.SelectedValue = FromKeySuper;
                CbTargetLan.SelectedValue = ToKeySuper;
            }
        }

        /// <summary>
        /// Mirrors CbSouceLan_SelectionChanged for the target side; in Super mode ChangeValue goes
        /// into ToTkeySuper.
        /// </summary>
        private void CbTargetLan_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ModeName == Contant.Contants.High)
            {
                if (CbTargetLan.SelectedItem is CheckBoxItem item)
                {
                    ToNameHigh = item.Name;
                    ToKeyHigh = item.Value;
                }
            }
            else
            {
                if (CbTargetLan.SelectedItem is LanSuperBean item)
                {
                    ToNameSuper = item.Name;
                    ToKeySuper = item.Value;
                    ToTkeySuper = item.ChangeValue;
                }
            }
        }

        /// <summary>
        /// Stores the mode's Name for the branch checks, saves its Value under Config.IsHigh (the
        /// same key InitModel restores from), and reloads the language lists for the new mode.
        /// </summary>
        private void CbMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CbMode.SelectedItem is CheckBoxItem item)
            {
                ModeName = item.Name;
                SettingTagUtils.UpdateAppConfig(Config.IsHigh, item.Value);
                InitLan();
            }
        }

        private void IgMeet_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        private void IgShare_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Publishes an EventMain with MainType 4 on SimpleEventBus for its subscribers to handle.
        /// </summary>
        private void IgRechare_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SimpleEventBus.Publish<EventMain>(new EventMain() { IsSend = true, MainType = 4 });
        }

        /// <summary>
        /// Publishes an EventMain with MainType 2 on SimpleEventBus.
        /// </summary>
        private void IgUser_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SimpleEventBus.Publish<EventMain>(new EventMain() { IsSend = true, MainType = 2 });
        }

        private void IgSet_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// The icon is chosen from the Topmost state before the toggle: pinned windows get icon5 as
        /// they unpin, unpinned ones get icon_top as they pin.
        /// </summary>
        private void IgTopping_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string iconPath;
            if (Topmost)
            {
                iconPath = AppDomain.CurrentDomain.BaseDirectory + "/image/icon5.png";
            }
            else
            {
                iconPath = AppDomain.CurrentDomain.BaseDirectory + "/image/icon_top.png";
            }
            Topmost = !Topmost;
            IgTopping.Source = OftenUtils.GetImgBitmap(iconPath);
        }

        private void TbZoom_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// An active or paused session is finished first, so capture, recognition and the final
        /// deduction run before the window closes.
        /// </summary>
        private async void TbClose_Click(object sender, RoutedEventArgs e)
        {
            if (IsStart)
            {
                await DeductionFinish();
            }
            Close();
        }

        /// <summary>
        /// 1 shows the spinner and disables both buttons, so repeat clicks can't fire while a
        /// request is pending; 2 shows the pause icon for a running session; 0 shows the play icon.
        /// Other values change nothing. Dispatcher.Invoke lets timer and SDK threads call it.
        /// </summary>
        private void SetStartState(int state)
        {
            Dispatcher.Invoke(() =>
            {
                switch (state)
                {
                    case 1:
                        IgStartLoading.Visibility = Visibility.Visible;
                        IgStart.Visibility = Visibility.Hidden;
                        IgPause.Visibility = Visibility.Hidden;
                        BrStart.IsEnabled = false;
                        BrStop.IsEnabled = false;
                        break;
                    case 2:
                        IgStartLoading.Visibility = Visibility.Hidden;
                        IgStart.Visibility = Visibility.Hidden;
                        IgPause.Visibility = Visibility.Visible;
                        BrStart.IsEnabled = true;
                        BrStop.IsEnabled = true;
                        break;
                    case 0:
                        IgStartLoading.Visibility = Visibility.Hidden;
                        IgStart.Visibility = Visibility.Visible;
                        IgPause.Visibility = Visibility.Hidden;
                        BrStart.IsEnabled = true;
                        BrStop.IsEnabled = true;
                        break;
                }
            });

        }

        /// <summary>
        /// true shows the stop spinner and disables both buttons while finishing; false returns
        /// both start and stop areas to their idle look.
        /// </summary>
        private void SetStopState(bool finish)
        {
            Dispatcher.Invoke(() =>
            {
                if (finish)
                {
                    IgStopLoading.Visibility = Visibility.Visible;
                    IgStop.Visibility = Visibility.Hidden;
                    BrStop.IsEnabled = false;
                    BrStart.IsEnabled = false;
                }
                else 
                {
                    IgStartLoading.Visibility = Visibility.Hidden;
                    IgStart.Visibility = Visibility.Visible;
                    IgPause.Visibility = Visibility.Hidden;
                    BrStart.IsEnabled = true;
                    IgStopLoading.Visibility = Visibility.Hidden;
                    IgStop.Visibility = Visibility.Visible;
                    BrStop.IsEnabled = true;
                }
            });
        }

        /// <summary>
        /// While a session exists, the language, swap, mode and settings controls are locked so
        /// they can't change mid-session; otherwise the hint and those selectors are enabled again.
        /// Both action buttons end up enabled either way.
        /// </summary>
        private void SetDescState() 
        {
            Dispatcher.Invoke(() =>
            {
                if (IsStart)
                {
                    TbDesc.Visibility = Visibility.Hidden;
                    CbSouceLan.IsEnabled = false;
                    IgChange.IsEnabled = false;
                    CbTargetLan.IsEnabled = false;
                    CbMode.IsEnabled = false;
                    IgSet.IsEnabled = false;
                }
                else 
                {
                    TbDesc.Visibility= Visibility.Visible;
                    CbSouceLan.IsEnabled = true;
                    IgChange.IsEnabled = true;
                    CbTargetLan.IsEnabled = true;
                    CbMode.IsEnabled = true;
                    BrStart.IsEnabled = true;
                }
                BrStart.IsEnabled = true;
                BrStop.IsEnabled = true;
            });    
        }

        /// <summary>
        /// Sends the toast through the dispatcher so background threads can report errors.
        /// </summary>
        private void ShowMsg(string msg) 
        {
            Dispatcher.Invoke(() =>
            {
                OftenUtils.ShowToast(msg);
            });
        }

        /// <summary>
        /// Start click. Idle: checks login, then IsHaveMoney(4), then that the device list for the
        /// current mic/system setting is not empty, and only then requests a token. Paused: a
        /// status-1 deduction resumes. Running: a status-3 deduction pauses. The loading state is
        /// shown before either request.
        /// </summary>
        private async void BrStart_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!await OftenUtils.IsLoginAsync())
            {
                ShowMsg("请先登录");
                return;
            }
            if (!IsStart && !IsRecording)
            {
                if (!await OftenUtils.IsHaveMoney(4))
                {
                    ShowMsg("余额不足，请充值");
                    return;
                }
                List<CheckBoxItem> devices;
                if (await OftenUtils.IsMicAsync())
                {
                    devices = OftenUtils.GetInDeviceList();
                }
                else
                {
                    devices = OftenUtils.GetOutDeviceList();
                }
                if (devices.Count <= 0)
                {
                    ShowMsg("可使用音频设备为空，请检查麦克风或扬声器");
                    return;
                }
                await GetToken();
            }
            else if (IsStart)
            {
                if (!IsRecording)
                {
                    SetStartState(1);
                    await Deduction(1);
                }
                else
                {
                    SetStartState(1);
                    await Deduction(3);
                }

            }
        }

        /// <summary>
        /// Asks for confirmation before finishing an active or paused session; when nothing is
        /// running it only shows a toast.
        /// </summary>
        private async void BrStop_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (IsStart)
            {
                if (MessageBox.Show("是否结束并保存？", "保存", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    await DeductionFinish();
                }
            }
            else
            {
                ShowMsg("已结束");
            }
        }

        /// <summary>
        /// Shows the loading state, then in Super mode fetches the encrypted key and region; a null
        /// response, a failed response or an empty result all go to TokenError. On success the
        /// recognizer is built and the first deduction follows from InitSuperTranslate.
        /// </summary>
        private async Task GetToken()
        {
            SetStartState(1);
            if (ModeName != Contant.Contants.High)
            {
                BaseResponse<DefaultKeyBean>? reponse = await HttpUtils.BaseGetAsync<DefaultKeyBean>(Contant.HttpUrl.GetWrToken);
                if (reponse != null && reponse.IsSucceed && reponse.Result != null)
                {
                    DefaultKeyBean? bean = reponse.Result;
                    if (bean != null)
                    {
                        WrToken = Encrypt.DecryptStr(bean.Key);
                        WrArea = bean.Area;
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
        }

        /// <summary>
        /// Clears the credentials so a stale token isn't reused, and resets the start button.
        /// </summary>
        private void TokenError()
        {
            WrToken = "";
            WrArea = "";
            SetStartState(0);
            ShowMsg("网络异常，服务连接失败！");
        }

        /// <summary>
        /// Posts {type, status, no}. On success, status 1 saves the bill number and starts a new
        /// session when idle or resumes when paused; status 2 sets IsSuccess, which the timer loop
        /// uses to space the next charge; status 3 pauses. On failure it resets the start button,
        /// handles the token-error and no-points messages, then shows a toast for status 1 or ends
        /// the session for status 2 or 3.
        /// </summary>
        private async Task Deduction(int type)
        {
            string jsonBody = GetJson(type);
            BaseResponse<string>? response = await HttpUtils.BasePost<string>(jsonBody, Contant.HttpUrl.Deduction);
            if (response!=null&& response.IsSucceed)
            {
                switch (type)
                {
                    case 1:
                        // A null result keeps the earlier bill number, so a resume goes on
                        // charging against the same one.
                        if (response.Result != null)
                        {
                            BillNumber = response.Result;
                        }
                        if (!IsStart && !IsRecording)
                        {
                            if (ModeName != Contant.Contants.High)
                                StartSuperTranslate();
                        }
                        else if (IsStart && !IsRecording)
                        {
                            if (ModeName != Contant.Contants.High)
                                ResumeSuperTranslate();
                        }
                        break;
                    case 2:
                        IsSuccess = true;
                        break;
                    case 3:
                        if (ModeName != Contant.Contants.High)
                            PauseSuperTranslate();
                        break;
                }
            }
            else
            {
                SetStartState(0);
                if (response != null && response.Message != null)
                {
                    if (response.Message == Config.TokenError)
                    {
                        // Close goes through the dispatcher because this method also runs from the
                        // timer's worker thread; MainType 0 is then published on the event bus.
                        Dispatcher.Invoke(() => Close());
                        SimpleEventBus.Publish<EventMain>(new EventMain() { IsSend = true, MainType = 0 });
                    }
                    else if (response.Message.Contains(Config.NoPoint))
                    {
                        Dispatcher.Invoke(() =>
                        {
                            GoRechare();
                        });
                    }
                }
                if (type == 1)
                {
                    ShowMsg("开始请求失败，请检查网络是否可用！");
                }
                else if (type == 2 || type == 3)
                {
                    await DeductionFinish();
                }
            }
        }

        /// <summary>
        /// When paused, the pause already sent status 3, so it only stops translation. When
        /// running, it stops translation, then posts status 3, and both response outcomes reset the
        /// buttons to idle.
        /// </summary>
        private async Task DeductionFinish() 
        {
            if (IsStart && !IsRecording)
            {
                SetStopState(true);
                if (ModeName != Contant.Contants.High)
                    StopSuperTranslate();
            }
            else
            {
                if (ModeName != Contant.Contants.High)
                    StopSuperTranslate();
                SetStopState(true);
                string strJson = GetJson(3);
                BaseResponse<string>? response = await HttpUtils.BasePost<string>(strJson, Contant.HttpUrl.Deduction);
                if (response!=null&& response.IsSucceed)
                {
                    SetStopState(false);
                }
                else 
                {
                    SetStopState(false);
                }
            }
        }

        private void GoRechare() 
        {
            TipsCommonWindow window = new TipsCommonWindow(2, "提示", "余额不足，请充值", "立即充值", "", false);
            window.ShowDialog();
        }

        /// <summary>
        /// Builds the deduction body from the mode and the bill number; in Super mode with status 2
        /// and BillNumber "B1" it gives type = Config.SuperType, status = 2, no = "B1".
        /// </summary>
        private string GetJson(int status)
        {
            int type = Config.HighType;
            if (ModeName != Contant.Contants.High)
                type = Config.SuperType;
            JsonObject jsonObject = new JsonObject()
            {
                ["type"] = type,
                ["status"] = status,
                ["no"] = BillNumber,
            };
            return jsonObject.ToString();
        }

        /// <summary>
        /// Builds the recognizer from the token and region, with FromKeySuper as the recognition
        /// language and ToKeySuper as the single target. Mic mode uses the default microphone.
        /// System mode gives the recognizer a 16 kHz, 16-bit mono push stream, filled by a loopback
        /// capture set to the same format; the capture is only created here and is started in
        /// StartSuperTranslate or ResumeSuperTranslate. Once the handlers are attached, the
        /// status-1 deduction starts the session.
        /// </summary>
        private async void InitSuperTranslate() 
        {
            try
            {
                bool isIn = await OftenUtils.IsMicAsync();
                SpeechTranslationConfig speechConfig = SpeechTranslationConfig.FromAuthorizationToken(WrToken, WrArea);
                speechConfig.SpeechRecognitionLanguage = FromKeySuper;
                speechConfig.AddTargetLanguage(ToKeySuper);
                AudioConfig audioConfig;
                if (isIn)
                {
                    audioConfig = AudioConfig.FromDefaultMicrophoneInput();
                }
                else
                {
                    PushAudioInputStream pushStream = AudioInputStream.CreatePushStream(AudioStreamFormat.GetWaveFormatPCM(16000, 16, 1));
                    audioConfig = AudioConfig.FromStreamInput(pushStream);
                    recordCapture = new WasapiLoopbackCapture() { WaveFormat = new WaveFormat(16000, 16, 1) };
                    recordCapture.DataAvailable += (s, a) =>
                    {
                        // BytesRecorded can be smaller than the event's buffer, so only that many
                        // bytes are copied and pushed.
                        var data = new byte[a.BytesRecorded];
                        Buffer.BlockCopy(a.Buffer, 0, data, 0, a.BytesRecorded);
                        pushStream.Write(data);
                    };
                }
                TranReco = new TranslationRecognizer(speechConfig, audioConfig);
                TranReco.Recognizing += Recognizing_Super;
                TranReco.Recognized += Recognized_Super;
                await Deduction(1);
            }
            catch (Exception exc)
            {
                // Any failure resets the start button and is logged. A message naming
                // Speech.core.dll opens DownloadSystemWindow; other errors show their message as a
                // toast.
                SetStartState(0);
                OftenUtils.InsertLog("初始化超精时发生异常", exc.ToString());
                if (exc.Message.Contains("Speech.core.dll"))
                {
                    DownloadSystemWindow downSystemWindow = new DownloadSystemWindow();
                    downSystemWindow.ShowDialog();
                }
                else
                {
                    OftenUtils.ShowToast(exc.Message);
                }
            }
        }

        /// <summary>
        /// Partial result: the single target translation is taken and the Center fields keep the
        /// latest hypothesis for AddCenterData. The SDK raises this off the UI thread, so the list
        /// update goes through the dispatcher.
        /// </summary>
        private void Recognizing_Super(object? sender, TranslationRecognitionEventArgs e)
        {
            string OriginalText = e.Result.Text;
            string TranslateText = e.Result.Translations.LastOrDefault().Value;
            CenterOriginalText = OriginalText;
            CenterTranslateText = TranslateText;
            Dispatcher.Invoke(async () =>
            {
                await AddData(OriginalText, TranslateText, false);
            });
        }

        /// <summary>
        /// Final result: updates the current row, stores the pair in history and advances
        /// TranslationId inside AddData, then clears the pending partial so it isn't saved again.
        /// </summary>
        private void Recognized_Super(object? sender, TranslationRecognitionEventArgs e)
        {
            string OriginalText = e.Result.Text;
            string TranslateText = e.Result.Translations.LastOrDefault().Value;
            Dispatcher.Invoke(async () =>
            {
                await AddData(OriginalText, TranslateText, true);
                CenterOriginalText = "";
                CenterTranslateText = "";
            });
        }
        /// <summary>
        /// 数据加载
        /// </summary>
        /// <param name="OriginalText"></param>
        /// <param name="TranslateText"></param>
        /// <param name="isLast"></param>
        /// <returns></returns>
        private async Task AddData(string OriginalText, string TranslateText, bool isLast)
        {
            // Font size and both brushes are read from settings on each call but used only when a
            // new row is created. For example, partials "Hel" and "Hello" update row 1, the final
            // "Hello." updates row 1 and saves it, and the next partial opens row 2.
            int fontSize = await GetFontInt();
            Brush originalBrush = await GetBrush(0);
            Brush translateBrush = await GetBrush(1);
            var item = TranslateTextBeans.FirstOrDefault(i => i.Id == TranslationId);
            if (item != null)
            {
                item.OriginalText = OriginalText;
                item.TranslateText = TranslateText;
            }
            else
            {
                TranslateTextBeans.Add(new TranslateTextBean(TranslationId, OriginalText, TranslateText, fontSize, fontSize, originalBrush, translateBrush, IsVisibleOriginal, IsVisibleTranslate));
            }
            if (isLast)
            {
                // The history id has one-second resolution, so two results finalized in the same
                // second get the same timeId.
                timeId = DateTime.Now.ToString("yyyyMMddHHmmss");
                TranslationId++;
                await HistoryListManager.Instance!.InsertData(timeId, CreateTime, OriginalText, TranslateText);
            }
        }
        /// <summary>
        /// 结束时
        /// </summary>
        /// <returns></returns>
        private async Task AddCenterData()
        {
            // Saves a pending partial only when both texts are non-empty, then clears the fields
            // so a later pause or stop doesn't store it twice.
            if (!string.IsNullOrEmpty(CenterOriginalText) && !string.IsNullOrEmpty(CenterTranslateText))
            {
                timeId = DateTime.Now.ToString("yyyyMMddHHmmss");
                await HistoryListManager.Instance!.InsertData(timeId, CreateTime, CenterOriginalText, CenterTranslateText);
                CenterOriginalText = "";
                CenterTranslateText = "";
            }
        }

        /// <summary>
        /// Updates the session's history record, keyed by CreateTime, with the duration (TimeCount
        /// = 95 gives "95s"), the end time, the audio path, a mode-prefixed name and the mode type.
        /// A failure is logged and not rethrown, so stopping still completes.
        /// </summary>
        private async Task AddHistory(bool isSuper)
        {
            string name;
            int type;
            if (isSuper)
            {
                name = Contant.Contants.Super + DateTime.Now.ToString("yyyyMMddHHmmss");
                type = Config.SuperType;
            }
            else
            {
                name = Contant.Contants.High + DateTime.Now.ToString("yyyyMMddHHmmss");
                type = Config.HighType;
            }
            string countStr = TimeCount + "s";
            try
            {
                await HistoryManager.Instance!.UpdateData(CreateTime, countStr, DateTime.Now.ToString("yyyyMMddHHmmss"), AudioFilePath, name, type);
            }
            catch (Exception exc)
            {
                OftenUtils.InsertLog("插入历史记录失败", exc.ToString());
            }
        }
        /// <summary>
        /// Returns the stored font size, or 20 when no settings row exists.
        /// </summary>
        private static async Task<int> GetFontInt()
        {
            int fontSize = 20;
            SetBasicBean? bean = null;
            await Task.Run(() =>
            {
                bean = SetBasicManager.Instance!.GetData();
            });
            if (bean != null)
            {
                fontSize = bean.FontSize;
            }
            return fontSize;
        }

        /// <summary>
        /// type 0 picks the original-text color and any other value the translation color; with no
        /// settings row, brush type 0 is passed to GetColorBrush.
        /// </summary>
        private static async Task<Brush> GetBrush(int type)
        {
            int brushType = 0;
            SetBasicBean? bean = null;
            await Task.Run(() =>
            {
                bean = SetBasicManager.Instance!.GetData();
            });
            if (bean != null)
            {
                if (type == 0)
                {
                    brushType = bean.OriginalColor;
                }
                else
                {
                    brushType = bean.TranslationColor;
                }
            }
            return OftenUtils.GetColorBrush(brushType);
        }

        /// <summary>
        /// 1 shows only the original text, 2 only the translation, and any other value, including a
        /// missing settings row, both. Only rows created afterwards are affected, because AddData
        /// copies the flags into each new row.
        /// </summary>
        public async void SetCaptionsType()
        {
            int captionsType = 0;
            SetBasicBean? bean = null;
            await Task.Run(() =>
            {
                bean = SetBasicManager.Instance!.GetData();
            });
            if (bean != null)
            {
                captionsType = bean.CaptionsType;
            }
            if (captionsType == 1)
            {
                IsVisibleOriginal = true;
                IsVisibleTranslate = false;
            }
            else if (captionsType == 2)
            {
                IsVisibleOriginal = false;
                IsVisibleTranslate = true;
            }
            else
            {
                IsVisibleOriginal = true;
                IsVisibleTranslate = true;
            }
        }

        /// <summary>
        /// 1 or a missing setting gives a translucent black ARGB background, 2 a translucent light
        /// gray, and any other value opaque black.
        /// </summary>
        public async void SetBackgroundType()
        {
            int backgroundType = 1;
            SetBasicBean? bean = null;
            await Task.Run(() =>
            {
                bean = SetBasicManager.Instance!.GetData();
            });
            if (bean != null)
            {
                backgroundType = bean.DefaultBackroud;
            }
            string color = "#B3000000";
            if (backgroundType == 1)
            {
                color = "#B3000000";
            }
            else if (backgroundType == 2)
            {
                color = "#B3E8E8E8";
            }
            else
            {
                color = "#000000";
            }
            BdTop.Background = new BrushConverter().ConvertFromString(color) as Brush;
        }

        /// <summary>
        /// The label follows the same mic/system setting that chooses the audio source and the
        /// recorder.
        /// </summary>
        public async void SetDeviceName()
        {
            if (await OftenUtils.IsMicAsync())
            {
                TbDevice.Text = "麦克风声音";
            }
            else
            {
                TbDevice.Text = "系统声音";
            }
        }

        /// <summary>
        /// Every eight minutes fetches a fresh token; DispatcherTimer ticks on the UI thread, so
        /// the handler can update fields and the UI directly.
        /// </summary>
        private void StartTokenTimer()
        {
            TokenTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMinutes(8)
            };
            TokenTimer.Tick += Token_Timer_Tick;
            TokenTimer.Start();
        }

        /// <summary>
        /// Unsubscribes and drops the timer so the next session's StartTokenTimer doesn't stack
        /// another handler.
        /// </summary>
        private void StopTokenTimer()
        {
            if (TokenTimer != null)
            {
                TokenTimer.Stop();
                TokenTimer.Tick -= Token_Timer_Tick;
                TokenTimer = null;
            }
        }

        /// <summary>
        /// Puts the new token on the running recognizer through AuthorizationToken so recognition
        /// continues with it; a failed fetch clears the credentials and finishes the session.
        /// </summary>
        private async void Token_Timer_Tick(object? sender, EventArgs e)
        {
            BaseResponse<DefaultKeyBean>? response = await HttpUtils.BaseGetAsync<DefaultKeyBean>(Contant.HttpUrl.GetWrToken);
            if (response != null && response.IsSucceed && response.Result != null)
            {
                DefaultKeyBean? bean = response.Result;
                if (bean != null)
                {
                    WrToken = Encrypt.DecryptStr(bean.Key);
                    WrArea = bean.Area;
                    if (TranReco!=null) 
                    {
                        TranReco.AuthorizationToken = WrToken;
                    }
                }
                else
                {
                    TokenError();
                    await DeductionFinish();
                }
            }
            else
            {
                TokenError();
                await DeductionFinish();
            }
        }

        /// <summary>
        /// Ticks once a second on the thread pool, adding to both the per-run count and TimeCount.
        /// The first status-2 charge comes on the 10th tick of a run; after each successful one,
        /// nine more ticks pass before the next, so charges fall on ticks 10, 19, 28 and so on. If
        /// a charge fails, IsSuccess stays false and Deduction ends the session.
        /// </summary>
        private void StartTimer()
        {
            TimeCts = new CancellationTokenSource();
            Task.Run(async () =>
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
                        TbTime.Text = TimeCount + "s";
                    });
                    if (count == 10)
                    {
                        await Deduction(2);
                    }
                    else if (IsSuccess)
                    {
                        WaitTimes++;
                        if (WaitTimes == 9)
                        {
                            WaitTimes = 0;
                            IsSuccess = false;
                            await Deduction(2);
                        }
                    }
                    // Cancelling ends the loop at the while check, or by making Task.Delay throw,
                    // which ends the task.
                    await Task.Delay(TimeSpan.FromSeconds(1), TimeCts.Token);
                }
            }, TimeCts.Token);
        }

        /// <summary>
        /// Cancels the loop, then disposes and drops the source so the next StartTimer creates a
        /// new one.
        /// </summary>
        private void StopTimer()
        {
            TimeCts?.Cancel();
            TimeCts?.Dispose();
            TimeCts = null;
        }

        /// <summary>
        /// Begins a session: resets the counters and the list, saves the language choice, names the
        /// recording after CreateTime, and starts a MicrophoneRecorder at 16000 Hz mono or an
        /// AudioRecorder plus the loopback capture. The flags are set only after recognition has
        /// started, and they unlock Pause/Stop handling.
        /// </summary>
        private async void StartSuperTranslate()
        {
            TimeCount = 0;
            TranslateTextBeans.Clear();
            TranslationId = 1;
            await LanRecordsManager.Instance!.UpdateData(FromNameSuper, FromKeySuper, ToNameSuper, ToKeySuper, "", Contant.Contants.Super, Config.SuperType);
            CreateTime = DateTime.Now.ToString("yyyyMMddHHmmss");
            AudioFilePath = Config.AudioFilePath + CreateTime + "_Record.wav";
            if (await OftenUtils.IsMicAsync())
            {
                microphoneRecorder = new MicrophoneRecorder(AudioFilePath, 16000, 1);
                microphoneRecorder?.Start();
            }
            else
            {
                audioRecorder = new AudioRecorder(AudioFilePath!);
                audioRecorder?.Start();
                recordCapture?.StartRecording();
            }
            StartTimer();
            StartTokenTimer();
            if (TranReco != null)
            {
                await TranReco.StartContinuousRecognitionAsync();
            }
            IsStart = true;
            IsRecording = true;
            SetDescState();
            SetStartState(2);
        }

        /// <summary>
        /// Stops capture, the seconds loop and recognition, and leaves the token timer running so
        /// the token is still current on resume. The pending partial is stored before the session
        /// is marked paused.
        /// </summary>
        private async void PauseSuperTranslate()
        {
            if (await OftenUtils.IsMicAsync())
            {
                microphoneRecorder?.Pause();
            }
            else
            {
                audioRecorder?.Pause();
                recordCapture?.StopRecording();
            }
            StopTimer();
            if (TranReco != null)
            {
                await TranReco.StopContinuousRecognitionAsync();
            }
            await AddCenterData();
            IsStart = true;
            IsRecording = false;
            SetStartState(0);
        }

        /// <summary>
        /// Restarts capture and recognition. StartTimer begins a new per-run count, so the first
        /// charge after a resume comes on its 10th tick, while TimeCount continues from its earlier
        /// total.
        /// </summary>
        private async void ResumeSuperTranslate()
        {
            if (await OftenUtils.IsMicAsync())
            {
                microphoneRecorder?.Resume();
            }
            else
            {
                audioRecorder?.Resume();
                recordCapture?.StartRecording();
            }
            StartTimer();
            if (TranReco != null)
            {
                await TranReco.StartContinuousRecognitionAsync();
            }
            IsStart = true;
            IsRecording = true;
            SetStartState(2);
        }

        /// <summary>
        /// Stops the recorders, capture, both timers and recognition, stores any pending partial,
        /// writes the history record with the total duration, then returns the flags and the UI to
        /// idle.
        /// </summary>
        private async void StopSuperTranslate()
        {
            if (await OftenUtils.IsMicAsync())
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
            if (TranReco != null)
            {
                await TranReco.StopContinuousRecognitionAsync();
            }
            await AddCenterData();
            await AddHistory(true);
            IsStart = false;
            IsRecording = false;
            SetDescState();
            SetStopState(false);
        }
    }
}
