/*
 * Runs the application's main window: a column of bordered tabs that swaps a new control into the
 * Content host, a header showing the signed-in user's card number, avatar, points and membership
 * tier, and two global hotkeys, one for area selection and one that toggles a screen overlay. The
 * constructor draws the default tab, subscribes to EventMain messages on SimpleEventBus, and
 * starts several async requests through NetworkManager that it does not await. Those requests
 * write into AppStorage, the key-value store this window also reads: GetUserInfo saves GuideType
 * and RechargeType, which ShowGuided and InitView look up later. Hotkeys need the window handle,
 * so they are registered only once Loaded fires. Bus messages with MainType 0 to 8 hide or show
 * the window, change the tab, toggle the screen hotkey, re-sync the chat window or set a logout
 * flag. OnClosed ends the whole process unless that flag is set.
 */
using FentaLia.Control;
using FentaLia.Control.Function;
using FentaLia.Control.Interview;
using FentaLia.Control.Meeting;
using FentaLia.Control.Member;
using FentaLia.Control.More;
using FentaLia.Control.Tscy;
using FentaLia.Control.Twfy;
using FentaLia.NetBean;
using FentaLia.Utils;
using FentaLia.WindowXaml;
using FentaLia.WindowXaml;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using SOLVODEX_MEET.Utils;
using QualaRio.Control;
using QualaRio.Control.Function;
using QualaRio.Model;
using QualaRio.NetBean;
using QualaRio.Network;
using QualaRio.Utils;
using static QualaRio.NetBean.UserBean;

namespace QualaRio
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Kept in a field so that the exact delegate instance passed to Subscribe can be passed to
        /// Unsubscribe when the window closes. A fresh lambda would not match the one the bus
        /// holds.
        /// </summary>
        private Action<EventMain> EventMainAction;
        /// <summary>
        /// Id returned by HotKeyUtils.Register for the fixed Alt+J area hotkey. It is set in
        /// MainWindow_Loaded and released in OnClosed.
        /// </summary>
        private int hotkeyAreaId;
        /// <summary>
        /// Window handle captured in MainWindow_Loaded and reused by RegisterCut. It keeps its
        /// default value until Loaded has run, so RegisterCut should not be reached before then.
        /// </summary>
        private IntPtr mainIntPtr;
        /// <summary>
        /// The open overlay window, or null when none is open. Both the screen hotkey and the
        /// Escape key test it for null to decide whether to close it or open a new one.
        /// </summary>
        private ShowScreenWindow? showScreenWindow;
        /// <summary>
        /// Card number from the last successful GetUserInfo. It stays null until then, which
        /// Border_MouseLeftButtonDown checks before copying.
        /// </summary>
        private string? userCardId;
        /// <summary>
        /// Passed as the first argument to whichever member control InitView builds for tab 1. The
        /// recharge tab click, MainType 1 and MainType 4 set it to true; MainType 2 sets it to
        /// false.
        /// </summary>
        private Boolean isGoVip = true; 
        /// <summary>
        /// -1 means no screen hotkey is registered. UnregisterCut checks it so that the hotkey is
        /// released only while one is held, and resets it afterwards.
        /// </summary>
        private int hotkeyScreenId = -1;
        /// <summary>
        /// The last tab number passed to InitView, starting at 2. MainType 3 re-renders this tab
        /// when the window is shown again after being hidden.
        /// </summary>
        private int type = 2;
        /// <summary>
        /// When true, OnClosed skips Environment.Exit, so the process keeps running after this
        /// window closes. MainType 8 sets it, and the close button clears it.
        /// </summary>
        private Boolean IsLogout;

        public MainWindow()
        {
            // The order below matters: XAML elements must exist before InitView and SetUserHead
            // touch them, and the bus subscription is in place before any async request can
            // finish.
            InitializeComponent();
            // Tab 2 is the default landing tab (simultaneous interpretation).
            InitView(2);
            InitEvent();
            // Shows the avatar from locally cached user info right away. The network refresh in
            // GetUserInfo replaces it when the response arrives.
            SetUserHead();
            // isFirst = true makes GetUserInfo call InitOpenAi once it finishes, on success and on
            // ApiException alike. This is how the chat window state is restored at startup.
            GetUserInfo(true);
            // GetConfig, CheckVersion and GetLink are async void and not awaited. The constructor
            // returns while they are still pending, and each one handles its own ApiException.
            GetConfig();
            // ShowGuided reads GuideType synchronously here. GetUserInfo saves a new GuideType
            // only after its await completes, so this call may still see the value saved by an
            // earlier response.
            ShowGuided();
            // If the server reports a newer version, CheckVersion opens a modal VersionWindow
            // after its request completes.
            CheckVersion();
            GetLink();
            // Hotkey registration waits for Loaded, where the window handle used by HotKeyUtils is
            // available.
            this.Loaded += MainWindow_Loaded;
        }

        private void InitEvent()
        {
            // One handler serves every MainType. The whole body runs through Dispatcher.Invoke, so
            // it executes on the window's UI thread no matter which thread publishes the message,
            // and the publisher blocks until it is done.
            EventMainAction = msg =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    // Messages whose IsSend is false are ignored completely.
                    if (msg.IsSend)
                    {
                        if (msg.MainType == 0)
                        {
                            // MainType 0 hides the window without closing it, so the hotkeys, the
                            // bus subscription and the current tab all stay alive for a later
                            // MainType 3 or 4.
                            this.Hide();
                        }
                        else if (msg.MainType == 1)
                        {
                            // MainType 1 and 2 both open the recharge tab. They differ only in the
                            // isGoVip flag handed to the member control: true here, false for 2.
                            isGoVip = true;
                            InitView(1);
                        }
                        else if (msg.MainType == 2)
                        {
                            isGoVip = false;
                            InitView(1);
                        }
                        else if (msg.MainType == 3)
                        {
                            // MainType 3 shows the window again and rebuilds whichever tab was
                            // last recorded in type. It then makes this window the application's
                            // MainWindow again.
                            this.Show();
                            InitView(type);
                            Application.Current.MainWindow = this;
                        }else if(msg.MainType == 4)
                        {
                            // MainType 4 is like 1, except that it also shows the window and makes
                            // it the application's MainWindow.
                            isGoVip = true;
                            InitView(1);
                            this.Show();
                            Application.Current.MainWindow = this;
                        }else if(msg.MainType == 5)
                        {
                            // MainType 5 and 6 register and release the configurable screen
                            // hotkey, which lets other code apply new key settings at runtime.
                            RegisterCut();
                        }else if(msg.MainType == 6)
                        {
                            UnregisterCut();
                        }else if (msg.MainType == 7)
                        {
                            // MainType 7 re-applies the stored chat window state, using the same
                            // logic as at startup.
                            InitOpenAi();
                        }else if (msg.MainType == 8)
                        {
                            // MainType 8 only sets the flag. The window is closed by some other
                            // path, and OnClosed then leaves the process running.
                            IsLogout = true;
                        }
                    }
                });
            };
            // Subscribing here and unsubscribing on Closed keeps the bus from holding a handler
            // that refers to a closed window.
            SimpleEventBus.Subscribe(EventMainAction);
            this.Closed += (s, e) => SimpleEventBus.Unsubscribe(EventMainAction);
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The handle is taken here rather than in the constructor because it is needed for
            // registration. RegisterCut later reuses the stored value.
            mainIntPtr = HotKeyUtils.GetIntPtr(this);
            // Alt+J is fixed, unlike the screen hotkey whose keys come from storage. Pressing it
            // opens the singleton CutWindow as a modal selection window.
            hotkeyAreaId = HotKeyUtils.Register(mainIntPtr,
                ModifierKeys.Alt, Key.J, () =>
                {
                    //弹窗
                    if (!AppStorage.Instance.Get<bool>("IsOpenScreen", false))
                    {
                        // Area selection requires the IsOpenScreen flag in storage to be true.
                        // Otherwise a tip asking the user to start screen translation first is
                        // shown and nothing opens.
                        OftenUtlis.ShowTips("清先启动屏幕翻译后再进行选区", 0, "");
                        return;
                    }
                    // 单例模式
                    CutWindow cutWindow = CutWindow.Instance;

                    // 如果窗口已可见，则直接返回
                    if (cutWindow.IsVisible)
                    {
                        // Without this guard, pressing the hotkey while the modal window is
                        // already up would call ShowDialog on a visible window, which WPF rejects
                        // with an InvalidOperationException.
                        return;
                    }
                    // 显示为模态窗口
                    cutWindow.ShowDialog();
                }
            );
        }

        private void RegisterCut()
        {
            // Key names come from storage and default to Alt and T. Each name is parsed on its own
            // and falls back independently, so a bad modifier with a good key yields Alt plus that
            // key.
            string key1 = AppStorage.Instance.Get<string>("ScreenKey1","Alt");
            string key2 = AppStorage.Instance.Get<string>("ScreenKey2","T");
            // Enum.TryParse with ignoreCase accepts names in any case ("alt" gives Alt, "control"
            // gives Control) as well as comma lists ("Alt, Shift" gives both flags). "Ctrl" is not
            // a member name, so it fails and falls back to Alt.
            bool isKey1 = Enum.TryParse(key1, true, out ModifierKeys modifier);
            if(!isKey1)
            {
                modifier = ModifierKeys.Alt;
            }
            // Key names parse the same way ("f5" gives Key.F5). A bare digit string such as "5"
            // parses as the numeric enum value, not the digit key D5.
            bool isKey2 = Enum.TryParse(key2, true, out Key key);
            if(!isKey2)
            {
                key = Key.T;
            }
            // The callback toggles the overlay. One press opens it; the next press closes it and
            // clears the field, so the press after that builds a new window.
            hotkeyScreenId = HotKeyUtils.Register(mainIntPtr,modifier, key, () =>
            {
                if (showScreenWindow != null)
                {
                    // Closing and nulling together keep the field consistent with what is on
                    // screen. Escape in Window_KeyDown follows the same rule.
                    showScreenWindow.Close();
                    showScreenWindow = null;
                }
                else
                {
                    // The login check applies only when opening. An overlay that is already open
                    // can always be closed.
                    if (!UserUtils.IsLogin())
                    {
                        OftenUtlis.ShowTips("请登录后再使用", 0, "");
                        return;
                    }
                    // A new ShowScreenWindow is created for each opening; no instance is reused.
                    showScreenWindow = new ShowScreenWindow();
                    showScreenWindow.Show();
                }
            });
        }

        private void UnregisterCut()
        {
            // Releases the screen hotkey only while one is registered, and marks it released so
            // repeated MainType 6 messages or the later call in OnClosed do nothing.
            if (hotkeyScreenId != -1)
            {
                HotKeyUtils.Unregister(new WindowInteropHelper(this).Handle, hotkeyScreenId);
                hotkeyScreenId = -1;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Both global hotkeys are released before the process may exit. A hotkey registered
            // with the system remains tied to the window until it is unregistered or the window is
            // destroyed.
            HotKeyUtils.Unregister(new WindowInteropHelper(this).Handle, hotkeyAreaId);
            UnregisterCut();
            if (!IsLogout)
            {
                // Environment.Exit does not return, so base.OnClosed is reached only when IsLogout
                // is true. In that case the process stays up for whatever runs after logout.
                Environment.Exit(0);
            }
            base.OnClosed(e);
        }

        /**
         * 设置头像
         */
        private void SetUserHead()
        {
            // Uses the locally stored user info. If there is none, the avatar keeps whatever the
            // XAML defines.
            var userInfo = UserUtils.GetUserInfo();
            if (userInfo != null)
            {
                // 获取头像
                string? headUrl = userInfo.Head;
                // A null or empty Head loads the bundled icon from the image folder under the
                // application base directory instead of a remote image.
                if (!string.IsNullOrEmpty(headUrl))
                {
                    // 加载头像
                    IgHead.Source = OftenUtlis.GetImgBitmap(headUrl);
                }
                else
                {
                    IgHead.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_mw.png");
                }
            }
        }

        private async void GetLink()
        {
            try
            {
                // Among the returned LinkUs items, only those with ChatType 4 are kept; their
                // Value goes into storage under WechatQr. If several match, the last one in the
                // list wins.
                var result = await NetworkManager.GetAsync<List<LinkUs>>("api/LinkUs", null);
                foreach (var item in result)
                {
                    var value = item.Value;
                    if (item.ChatType == 4)
                    {
                        AppStorage.Instance.Put("WechatQr", value);
                    }
                }
            }
            catch (ApiException) { }
        }

        private async void GetConfig()
        {
            try
            {
                var result = await NetworkManager.GetAsync<ConfigBean>("api/SysConfig/GetSysSwitch", null);
                if (result != null)
                {
                    var sys = result;
                    // The server's ScreenWait value is stored as ScreenWaitTime for other code to
                    // read. On ApiException the previously stored value stays.
                    int screenWait = sys.ScreenWait;
                    AppStorage.Instance.Put("ScreenWaitTime", screenWait);
                }
            }
            catch (ApiException) { }
        }

        /**
         * 检查版本
         */
        private async void CheckVersion()
        {
            try
            {
                var result = await NetworkManager.GetAsync<VersionBean>("api/SysVersion/GetVersion", null);
                if (result != null)
                {
                    var version = result;
                    // 277 is the version code built into this client. The dialog appears only when
                    // the server's version is enabled and its code is strictly greater: 278 shows
                    // it, 277 does not.
                    if (version.Enable && 277 < version.Code)
                    {
                        var windowW = new VersionWindow(version);
                        // ShowDialog blocks this continuation until the update window is closed.
                        windowW.ShowDialog();
                    }
                }
            }
            catch (ApiException) { }
        }

        private void ShowGuided()
        {
            // Limits the guide to at most once per day. When the stored NowTime differs from
            // today's yyyyMMdd string (for example "20240101" against a missing value), IsShow is
            // reset to false, allowing the guide again.
            string nowTime = DateTime.Now.ToString("yyyyMMdd");
            string savedTime = AppStorage.Instance.Get<string>("NowTime", "");
            if (!nowTime.Equals(savedTime))
            {
                AppStorage.Instance.Put("IsShow", false);
            }
            // IsShow defaults to false, so the guide can appear when the key was never written.
            bool isShow = AppStorage.Instance.Get<bool>("IsShow",false);
            if (!isShow)
            {
                var info = UserUtils.GetUserInfo();
                if (info != null)
                {
                    var provisionalPoint = info.ProvisionalPoint;
                    var residualPoint = info.ResidualPoint;
                    // Either balance below 10 is enough. For example, ProvisionalPoint 20 and
                    // ResidualPoint 5 still open the guide.
                    if (provisionalPoint < 10 || residualPoint < 10)
                    {
                        // The local type here is a string that hides the int field. GuideType
                        // comes from the splash value saved by GetUserInfo; the default id picks
                        // GuideNewWindow, and any other stored value picks GuideWindow.
                        var type = AppStorage.Instance.Get<string>("GuideType", "1976914826051588104");
                        if (type.Equals("1976914826051588104"))
                        {
                            GuideNewWindow window = new GuideNewWindow();
                            window.Show();
                            return;
                        }
                        GuideWindow guideWindow = new GuideWindow();
                        guideWindow.Show();
                    }
                }
            }
        }

        /**
         * 获取用户信息
         */
        private async void GetUserInfo(bool isFirst)
        {
            // Shows a loading overlay over LoadingGrid. Both the success path and the ApiException
            // path hide it again.
            LoadingOverlay.Show(LoadingGrid, "获取中...", 40);
            try
            {
                var result = await NetworkManager.GetAsync<UserBean>("api/Member/GetUserInfo", null);
                // The overlay is hidden as soon as the response arrives, before the fields are
                // processed.
                LoadingOverlay.Hide();
                var info = result;
                // 获取用户卡号
                userCardId = info.MyStudentCode;
                // 设置id
                string? id = info.Id;
                //设置头像
                string? head = info.Avatar;
                //设置昵称
                string? nickname = info.NickName;
                //账号
                string? password = info.Account;
                //手机号
                string? phome = info.Mobile;
                //设置name
                string? name = !string.IsNullOrEmpty(nickname) ? nickname : (!string.IsNullOrEmpty(password) ? password : (!string.IsNullOrEmpty(phome) ? phome : string.Empty));

                //模式
                string? splash = info.splash;
                // Stored for ShowGuided to choose between the two guide windows the next time it
                // runs.
                AppStorage.Instance.Put("GuideType", splash);

                //充值页面
                VipPageView? vipPageView = info.vipPageView;
                if (vipPageView != null)
                {
                    string? Vipid = vipPageView.pageid;
                    // Stored for InitView case 1, which uses it to choose which member control to
                    // build. When vipPageView is null, the earlier stored value stays.
                    AppStorage.Instance.Put("RechargeType", Vipid);
                }

                //设置关联学号
                string relevanceCode = "";
                // relevanceCode stays an empty string unless ParentStudentCode has text, so
                // SpUserBean never receives null for it.
                if (!string.IsNullOrEmpty(info.ParentStudentCode))
                {
                    relevanceCode = info.ParentStudentCode;
                }

                //monthly等级级
                int monthlyLevel = 0;
                double monthlyPoint = 0.0;
                int monthlyDuration = 0;

                //标准点数
                double residualPoint = info.ResidualPoint;
                double ScreenPoint = 0;
                double MeetPoint = 0;
                int ScreenDuration = 0;
                int MeetDuration = 0;
                //会员信息
                TariffInfo? vipInViipInfos = info.VipInfos;
                if (vipInViipInfos != null)
                {
                    monthlyLevel = vipInViipInfos.Type;
                    monthlyDuration = vipInViipInfos.Duration;
                    monthlyPoint = vipInViipInfos.Point;
                }
                // Each tariff Type fills one field: 4 gives ScreenDuration, 5 gives MeetPoint, 6
                // gives ScreenPoint, 7 gives MeetDuration. Other types are skipped. If two entries
                // share a type, the later one overwrites the earlier.
                List<TariffInfo> tariffInfos = info.TariffInfos;
                if (tariffInfos != null && tariffInfos.Count > 0)
                {
                    foreach (TariffInfo tariffInfoInList in tariffInfos)
                    {
                        if (tariffInfoInList.Type == 4)
                        {
                            ScreenDuration = tariffInfoInList.Duration;
                        }
                        else if (tariffInfoInList.Type == 5)
                        {
                            MeetPoint = tariffInfoInList.Point;
                        }
                        else if (tariffInfoInList.Type == 6)
                        {
                            ScreenPoint = tariffInfoInList.Point;
                        }
                        else if (tariffInfoInList.Type == 7)
                        {
                            MeetDuration = tariffInfoInList.Duration;
                        }
                    }
                }
                // 保存userInfo
                var spUserBean = new SpUserBean(id, head, name, relevanceCode, monthlyLevel, monthlyPoint, monthlyDuration, residualPoint, ScreenPoint, MeetPoint, ScreenDuration, MeetDuration);
                // The snapshot is serialized with the shared JsonUtil settings and stored under
                // UserInfo, replacing the previous cached copy.
                var json = JsonConvert.SerializeObject(spUserBean, JsonUtil.Settings);
                AppStorage.Instance.Put("UserInfo", json);

                // The header updates are grouped in one Dispatcher.Invoke so the UI-bound
                // properties are set on the window's thread.
                Dispatcher.Invoke(() =>
                {
                    //设置ID
                    TbUserCode.Text = userCardId;
                    //设置头像
                    IgHead.Source = OftenUtlis.GetImgBitmap(head);
                    //名称
                    TbName.Text = "账号：" + nickname;
                    //标准
                    TbPoint.Text = "通用点数：" + residualPoint;
                    //会员
                    TbVipPoint.Text = "会员当日点数：" + monthlyPoint;
                    //monthly
                    if (monthlyLevel == 2)
                    {
                        GdGold.Visibility = Visibility.Visible;
                        GdNormal.Visibility = Visibility.Collapsed;
                        GdDiamond.Visibility = Visibility.Collapsed;
                        GdScreen.Visibility = Visibility.Collapsed;
                        TbGoldDays.Text = "黄金会员 / " + monthlyDuration + "天";
                    }
                    else if (monthlyLevel == 3)
                    {
                        GdDiamond.Visibility = Visibility.Visible;
                        GdNormal.Visibility = Visibility.Collapsed;
                        GdGold.Visibility = Visibility.Collapsed;
                        GdScreen.Visibility = Visibility.Collapsed;
                        TbDiamondDays.Text = "钻石会员 / " + monthlyDuration + "天";
                    }
                    else if (monthlyLevel == 4)
                    {
                        GdScreen.Visibility = Visibility.Visible;
                        GdNormal.Visibility = Visibility.Collapsed;
                        GdGold.Visibility = Visibility.Collapsed;
                        GdDiamond.Visibility = Visibility.Collapsed;
                        TbScreenDays.Text = "屏幕会员 / " + monthlyDuration + "天";
                    }
                    else
                    {
                        GdNormal.Visibility = Visibility.Visible;
                        GdScreen.Visibility = Visibility.Collapsed;
                        GdGold.Visibility = Visibility.Collapsed;
                        GdDiamond.Visibility = Visibility.Collapsed;
                    }
                    // Only the startup call (isFirst true) restores the chat window. Refreshes
                    // triggered by the two refresh handlers leave it alone.
                    if (isFirst)
                    {
                        InitOpenAi();
                    }
                });
            }
            catch (ApiException) {
                // On ApiException the header keeps its previous values, and the cached UserInfo is
                // not changed.
                LoadingOverlay.Hide();
                if (isFirst)
                {
                    InitOpenAi();
                }
            }
        }

        private void InitView(int type)
        {
            // The tab number is recorded before the switch so MainType 3 can restore it. A value
            // outside 1 to 9 is still recorded but changes neither the content nor the tab
            // styling.
            this.type = type;
            switch (type)
            {
                //会员
                case 1:
                    // The stored RechargeType id picks one of four member controls. The default id
                    // gives MemberNewControl, two other fixed ids give MemberNControl or
                    // MemberMControl, and any other id gives MemberControl.
                    string? id = AppStorage.Instance.Get<string>("RechargeType", "1976914826051588101");
                    if (id.Equals("1976914826051588101"))
                    {
                        Content.Content = new MemberNewControl(isGoVip, false);
                    }
                    else if (id.Equals("1976914826051588114"))
                    {
                        Content.Content = new MemberNControl(isGoVip, false);
                    }else if (id.Equals("1976914826051588116"))
                    {
                        Content.Content = new MemberMControl(isGoVip, false);
                    }
                    else
                    {
                        Content.Content = new MemberControl(isGoVip, false);
                    }
                    // Every case follows the same pattern for the nine tabs. The selected tab gets
                    // the #63B893 background, a white label and its _true icon; every other tab
                    // gets a white background, a #B3000000 label (black at about 70% alpha) and
                    // its _false icon.
                    BrRecharge.Background = OftenUtlis.ColorToBrush("#63B893");
                    IgRecharge.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_recharge_true.png");
                    TbRecharge.Foreground = OftenUtlis.ColorToBrush("#ffffff");

                    BrTc.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgTc.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_function_false.png");
                    TbTc.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrPicture.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgPicture.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_pic_false.png");
                    TbPicture.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrMore.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgMore.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_more_false.png");
                    TbMore.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrMeet.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgMeet.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_meet_false.png");
                    TbMeet.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrScreen.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgScreen.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_screen_false.png");
                    TbScreen.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrInterview.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgInterview.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_interview_false.png");
                    TbInterview.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrActivity.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgActivity.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_play_false.png");
                    TbActivity.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrPerson.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgPerson.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_user_false.png");
                    TbPerson.Foreground = OftenUtlis.ColorToBrush("#B3000000");
                    break;
                // 同声传译
                case 2:
                    // Each case creates a new control instance, so switching away from a tab and
                    // back starts that tab over rather than keeping its previous state.
                    Content.Content = new TscyControl();
                    BrRecharge.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgRecharge.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_recharge_false.png");
                    TbRecharge.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrTc.Background = OftenUtlis.ColorToBrush("#63B893");
                    IgTc.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_function_true.png");
                    TbTc.Foreground = OftenUtlis.ColorToBrush("#ffffff");

                    BrPicture.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgPicture.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_pic_false.png");
                    TbPicture.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrMore.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgMore.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_more_false.png");
                    TbMore.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrMeet.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgMeet.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_meet_false.png");
                    TbMeet.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrScreen.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgScreen.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_screen_false.png");
                    TbScreen.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrInterview.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgInterview.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_interview_false.png");
                    TbInterview.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrActivity.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgActivity.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_play_false.png");
                    TbActivity.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrPerson.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgPerson.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_user_false.png");
                    TbPerson.Foreground = OftenUtlis.ColorToBrush("#B3000000");
                    break;
                // 图文翻译
                case 3:
                    // Tab 3, picture translation: only the picture tab is styled as selected.
                    Content.Content = new TwfyControl();
                    BrRecharge.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgRecharge.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_recharge_false.png");
                    TbRecharge.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrTc.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgTc.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_function_false.png");
                    TbTc.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrPicture.Background = OftenUtlis.ColorToBrush("#63B893");
                    IgPicture.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_pic_true.png");
                    TbPicture.Foreground = OftenUtlis.ColorToBrush("#ffffff");

                    BrMore.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgMore.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_more_false.png");
                    TbMore.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrMeet.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgMeet.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_meet_false.png");
                    TbMeet.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrScreen.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgScreen.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_screen_false.png");
                    TbScreen.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrInterview.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgInterview.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_interview_false.png");
                    TbInterview.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrActivity.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgActivity.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_play_false.png");
                    TbActivity.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrPerson.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgPerson.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_user_false.png");
                    TbPerson.Foreground = OftenUtlis.ColorToBrush("#B3000000");
                    break;
                //更多
                case 4:
                    // Tab 4, more: only the more tab is styled as selected.
                    Content.Content = new MoreControl();
                    BrRecharge.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgRecharge.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_recharge_false.png");
                    TbRecharge.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrTc.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgTc.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_function_false.png");
                    TbTc.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrPicture.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgPicture.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_pic_false.png");
                    TbPicture.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrMore.Background = OftenUtlis.ColorToBrush("#63B893");
                    IgMore.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_more_true.png");
                    TbMore.Foreground = OftenUtlis.ColorToBrush("#ffffff");

                    BrMeet.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgMeet.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_meet_false.png");
                    TbMeet.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrScreen.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgScreen.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_screen_false.png");
                    TbScreen.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrInterview.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgInterview.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_interview_false.png");
                    TbInterview.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrActivity.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgActivity.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_play_false.png");
                    TbActivity.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrPerson.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgPerson.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_user_false.png");
                    TbPerson.Foreground = OftenUtlis.ColorToBrush("#B3000000");
                    break;
                // 会议
                case 5:
                    // Tab 5, meeting: only the meeting tab is styled as selected.
                    Content.Content = new MeetingControl();
                    BrRecharge.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgRecharge.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_recharge_false.png");
                    TbRecharge.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrTc.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgTc.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_function_false.png");
                    TbTc.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrPicture.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgPicture.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_pic_false.png");
                    TbPicture.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrMore.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgMore.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_more_false.png");
                    TbMore.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrMeet.Background = OftenUtlis.ColorToBrush("#63B893");
                    IgMeet.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_meet_true.png");
                    TbMeet.Foreground = OftenUtlis.ColorToBrush("#ffffff");

                    BrScreen.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgScreen.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_screen_false.png");
                    TbScreen.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrInterview.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgInterview.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_interview_false.png");
                    TbInterview.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrActivity.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgActivity.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_play_false.png");
                    TbActivity.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrPerson.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgPerson.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_user_false.png");
                    TbPerson.Foreground = OftenUtlis.ColorToBrush("#B3000000");
                    break;
                // 屏幕
                case 6:
                    // Tab 6, screen: only the screen tab is styled as selected.
                    Content.Content = new ScreenControl();
                    BrRecharge.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgRecharge.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_recharge_false.png");
                    TbRecharge.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrTc.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgTc.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_function_false.png");
                    TbTc.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrPicture.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgPicture.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_pic_false.png");
                    TbPicture.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrMore.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgMore.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_more_false.png");
                    TbMore.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrMeet.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgMeet.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_meet_false.png");
                    TbMeet.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrScreen.Background = OftenUtlis.ColorToBrush("#63B893");
                    IgScreen.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_screen_true.png");
                    TbScreen.Foreground = OftenUtlis.ColorToBrush("#ffffff");

                    BrInterview.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgInterview.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_interview_false.png");
                    TbInterview.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrActivity.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgActivity.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_play_false.png");
                    TbActivity.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrPerson.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgPerson.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_user_false.png");
                    TbPerson.Foreground = OftenUtlis.ColorToBrush("#B3000000");
                    break;
                // 面试
                case 7:
                    // Tab 7, interview: only the interview tab is styled as selected.
                    Content.Content = new InterviewControl();
                    BrRecharge.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgRecharge.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_recharge_false.png");
                    TbRecharge.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrTc.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgTc.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_function_false.png");
                    TbTc.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrPicture.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgPicture.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_pic_false.png");
                    TbPicture.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrMore.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgMore.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_more_false.png");
                    TbMore.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrMeet.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgMeet.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_meet_false.png");
                    TbMeet.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrScreen.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgScreen.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_screen_false.png");
                    TbScreen.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrInterview.Background = OftenUtlis.ColorToBrush("#63B893");
                    IgInterview.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_interview_true.png");
                    TbInterview.Foreground = OftenUtlis.ColorToBrush("#ffffff");

                    BrActivity.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgActivity.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_play_false.png");
                    TbActivity.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrPerson.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgPerson.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_user_false.png");
                    TbPerson.Foreground = OftenUtlis.ColorToBrush("#B3000000");
                    break;
                // 活动
                case 8:
                    // Tab 8, activity: only the activity tab is styled as selected.
                    Content.Content = new PlayControl();
                    BrRecharge.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgRecharge.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_recharge_false.png");
                    TbRecharge.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrTc.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgTc.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_function_false.png");
                    TbTc.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrPicture.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgPicture.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_pic_false.png");
                    TbPicture.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrMore.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgMore.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_more_false.png");
                    TbMore.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrMeet.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgMeet.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_meet_false.png");
                    TbMeet.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrScreen.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgScreen.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_screen_false.png");
                    TbScreen.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrInterview.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgInterview.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_interview_false.png");
                    TbInterview.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrActivity.Background = OftenUtlis.ColorToBrush("#63B893");
                    IgActivity.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_play_true.png");
                    TbActivity.Foreground = OftenUtlis.ColorToBrush("#ffffff");

                    BrPerson.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgPerson.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_user_false.png");
                    TbPerson.Foreground = OftenUtlis.ColorToBrush("#B3000000");
                    break;
                // 我的
                case 9:
                    // Tab 9, mine: only the personal tab is styled as selected.
                    Content.Content = new MineControl();
                    BrRecharge.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgRecharge.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_recharge_false.png");
                    TbRecharge.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrTc.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgTc.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_function_false.png");
                    TbTc.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrPicture.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgPicture.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_pic_false.png");
                    TbPicture.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrMore.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgMore.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_more_false.png");
                    TbMore.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrMeet.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgMeet.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_meet_false.png");
                    TbMeet.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrScreen.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgScreen.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_screen_false.png");
                    TbScreen.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrInterview.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgInterview.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_interview_false.png");
                    TbInterview.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrActivity.Background = OftenUtlis.ColorToBrush("#ffffff");
                    IgActivity.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_play_false.png");
                    TbActivity.Foreground = OftenUtlis.ColorToBrush("#B3000000");

                    BrPerson.Background = OftenUtlis.ColorToBrush("#63B893");
                    IgPerson.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/main_user_true.png");
                    TbPerson.Foreground = OftenUtlis.ColorToBrush("#ffffff");
                    break;
            }
        }

        private void BrRecharge_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A direct click on the recharge tab always passes isGoVip true to the member control.
            isGoVip = true;
            InitView(1);
        }

        private void BrTc_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each tab handler below passes a fixed tab number to InitView, which decides the
            // content and the styling.
            InitView(2);
        }

        private void BrPicture_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitView(3);
        }

        private void BrMore_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitView(4);
        }

        private void BrMeet_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitView(5);
        }

        private void BrScreen_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitView(6);
        }

        private void BrInterview_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitView(7);
        }

        private void BrActivity_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitView(8);
        }

        private void BrPerson_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitView(9);
        }

        private void SpLogout_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Logout goes through UserUtils.HandleUnauthorized, the same routine named for
            // unauthorized responses.
            UserUtils.HandleUnauthorized();
        }

        private void SpLogoff_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            var logOffWindow = new LogOffWindow();
            // Opens the account log-off window as a modal dialog.
            logOffWindow.ShowDialog();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws an InvalidOperationException when the left button is no longer
                // pressed. The empty catch ignores that case.
                this.DragMove();
            }
            catch { };
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Minimizes the window without hiding it, so it stays on the taskbar.
            this.WindowState = WindowState.Minimized;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Clearing the flag before Close ensures OnClosed calls Environment.Exit, so the close
            // button always ends the process, even after a MainType 8 message.
            this.IsLogout = false;
            this.Close();
        }

        private void IgHead_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the overlay only when this window has keyboard focus. It uses the same
            // close-and-null steps as the screen hotkey.
            if (e.Key == Key.Escape)
            {
                if (showScreenWindow != null)
                {
                    showScreenWindow.Close();
                    showScreenWindow = null;
                }
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Copies the card number to the clipboard. While it is null or empty, for example
            // before GetUserInfo has succeeded, a tip asks the user to fetch the user info again.
            if (string.IsNullOrEmpty(userCardId))
            {
                OftenUtlis.ShowTips("Id为空，请重新获取用户信息", 0, "");
                return;
            }
            OftenUtlis.CopyText(userCardId);
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // Manual refresh passes isFirst false, so the chat window is not re-synced.
            GetUserInfo(false);
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same refresh as the button, triggered from the text block.
            GetUserInfo(false);
        }

        private void SwitchBtn_Checked(object sender, RoutedEventArgs e)
        {
            // 打开聊天窗口
            AiChatWindow.ShowWindow();
            // Turning the toggle on opens the chat window and stores true, which InitOpenAi reads
            // later.
            AppStorage.Instance.Put("AiChatState",true);
        }

        private void SwitchBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            // 关闭聊天窗口
            AiChatWindow.CloseWindow();
        }

        private void InitOpenAi()
        {
            // The stored state defaults to true, so the chat window opens at startup unless
            // storage says false. The toggle is set to match, and then the window is shown or
            // closed explicitly.
            bool isOpenAi = AppStorage.Instance.Get<bool>("AiChatState", true);
            TgBAi.IsChecked = isOpenAi;
            if (isOpenAi)
            {
                AiChatWindow.ShowWindow();
            }
            else
            {
                AiChatWindow.CloseWindow();
            }
        }
    }
}
