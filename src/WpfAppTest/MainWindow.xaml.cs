/*
 * Main window of the desktop app: a left-hand menu swaps a fresh user control into the content
 * area, and the header shows the login state through the avatar and the logout and account-cancel
 * buttons. Startup runs a fixed order: build the controls, subscribe to the event bus, show the
 * first page, then either keep or clear the stored login before drawing the header. When a user is
 * logged in, the header refresh also starts the profile download, the update check and the
 * low-balance prompt. The event bus lets other windows switch this window's page or log it out,
 * and a native message hook records the size after each resize.
 */
using Microsoft.Win32;
using FentaLia.Common;
using FentaLia.Model;
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using System;
using System.Collections.Generic;
using System.Runtime.ConstrainedExecution;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using WpfAppTest.Common;
using WpfAppTest.dialog;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;
using WpfAppTest.window;
using static System.Net.Mime.MediaTypeNames;

namespace WpfAppTest
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Fixed 4:3 ratio; nothing in this window reads it.
        /// </summary>
        private const float AspectRatio = 4.0f / 3.0f;
        #region 全局变量

        /// <summary>
        /// Constructor argument; true means the window is being opened from the login flow, which
        /// keeps stored user data even when auto-login is off.
        /// </summary>
        private bool isLoginView = false;

        #region 注册事件
        /// <summary>
        /// Kept in a field so the same delegate instance can be passed to Unsubscribe when the
        /// window closes; a new lambda would not match the subscribed one.
        /// </summary>
        private Action<EventMain> EventMainAction;

        /// <summary>
        /// Window width in whole device-independent units, captured by WinProc when a drag-resize
        /// or move ends.
        /// </summary>
        private int LastWidth;
        /// <summary>
        /// Window height, captured together with LastWidth.
        /// </summary>
        private int LastHeight;
        #endregion
        #endregion

        #region 窗体sizeChanged
        #region 调整窗体大小使用到的全局变量
        /// <summary>
        /// Win32 WM_EXITSIZEMOVE (0x0232), sent once when the user releases the mouse after moving
        /// or resizing the window.
        /// </summary>
        public const int  WM_EXITSIZEMOVE= 562;
        #endregion
        #endregion
        /// <summary>
        /// The order matters: named controls exist only after InitializeComponent, setView(1) needs
        /// them, and isAutoLogin comes last because it may clear data that the header then reads.
        /// </summary>
        public MainWindow(bool isLoginView)
        {
            InitializeComponent();
            // Called before anything else reads user or settings data.
            OftenUtils.GetHighModel();
            this.isLoginView = isLoginView;
            // Subscribes before the first page is shown, so bus messages sent while the window
            // starts up are not missed.
            InitEvent();
            // Always opens on the tools page, whatever the login state; the menu handlers are what
            // require a login.
            setView(1);
            // Decides whether the stored login survives and then draws the header from it.
            isAutoLogin();
        }

        #region 监听
        /// <summary>
        /// Subscribes this window to EventMain messages from other windows and ties the
        /// unsubscription to the window's Closed event, so the bus stops calling into a closed
        /// window.
        /// </summary>
        private void InitEvent()
        {
            //订阅事件
            EventMainAction = (msg) =>
            {
                // 事件回调可能在非 UI 线程，需要切换到 UI 线程处理
                 Dispatcher.Invoke(() =>
                 {
                     // Messages with IsSend false are ignored completely.
                     if (msg.IsSend)
                     {
                         // MainType 2 opens the Mine page and brings the window forward, for
                         // example when another window routes the user here.
                         if (msg.MainType == 2)
                         {
                             // setView also restores the window if it is minimized, and Activate
                             // then raises it above other windows.
                             setView(msg.MainType);
                             Activate();
                         }
                         else if (msg.MainType == 4)
                         {
                             // MainType 4 opens the recharge (member) page in the same way.
                             setView(msg.MainType);
                             Activate();
                         }
                         else if (msg.MainType == 0)
                         {
                             // MainType 0 only resets the header to the logged-out look; stored
                             // data, the open page and the window all stay as they are.
                             SetLogoutView();
                         }
                         else if (msg.MainType == 1)
                         {
                             // MainType 1 takes the full logout path with the account-cancelled
                             // toast: it clears data, closes this window and opens the login
                             // window.
                             IsLogout(false);
                         }
                     }
                 });
            };
            //订阅事件
            SimpleEventBus.Subscribe<EventMain>(EventMainAction);

            // 订阅窗口生命周期中的关闭事件
            this.Closed += (s, e) =>
            {
                // 取消订阅事件
                SimpleEventBus.Unsubscribe<EventMain>(EventMainAction);
            };

        }
        #endregion

        //是否自动登录
        private void isAutoLogin()
        {
            // Stored data is wiped only when both conditions hold: the window did not come from
            // the login flow and the auto-login setting is false. Opening from login, or having
            // auto-login on, keeps the session.
            if (!isLoginView && !Convert.ToBoolean(SettingTagUtils.GetKeyValue(Config.IsAutoLogin)))
            {
                // Runs before setUserView, so after a wipe the header shows the logged-out state.
                OftenUtils.ClearData();
            }
            // Always redraws the header, whether or not data was cleared.
            setUserView();
        }

        /// <summary>
        /// 设置头像和用户名
        /// </summary>
        public async void setUserView()
        {
            // Filled on a thread-pool thread; after the await the code is back on the UI thread,
            // so the image and visibility assignments below are allowed.
            UserBean userBean = null;
            // 将数据库读取操作放在后台线程执行
            await Task.Run(() =>
            {
                // The local user read runs off the UI thread so the window stays responsive while
                // it loads.
                userBean = UserManager.Instance.GetBasicData();
            });
            // No stored user and IsLogin not equal to 1 both end in the same logged-out header.
            if (userBean != null)
            {
                // Only IsLogin == 1 counts as logged in; any other value falls to the else branch.
                if (userBean.IsLogin == 1)
                {
                    //头像
                    string headUrl=userBean.Head;
                    // An empty or null avatar path falls back to the bundled default icon.
                    if (!string.IsNullOrEmpty(headUrl))
                    {
                        igHead.Source = OftenUtils.GetImgBitmap(headUrl);
                    }
                    else
                    {
                        igHead.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_mw.png");
                    }
                    // Logout and account-cancel buttons are shown only in the logged-in state and
                    // hidden otherwise.
                    brLogOut.Visibility = Visibility.Visible;
                    brLogOff.Visibility = Visibility.Visible;
                    //获取用户信息
                    GetUserInfo();
                    // GetUserInfo, GetPostage, getVersion and ShowGuided are started one after
                    // another without waiting for each other, so ShowGuided reads whatever user
                    // data is stored at that moment, which may be before GetUserInfo saves fresh
                    // values.
                    OftenUtils.GetPostage();
                    //获取版本号
                    getVersion();
                    //是否显示余额
                    ShowGuided();
                }
                else
                {
                    // Same logged-out header as SetLogoutView, repeated for a stored user who is
                    // not logged in.
                    igHead.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_mw.png");
                    brLogOut.Visibility = Visibility.Hidden;
                    brLogOff.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                // No stored user at all: default avatar, buttons hidden.
                igHead.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_mw.png");
                brLogOut.Visibility = Visibility.Hidden;
                brLogOff.Visibility = Visibility.Hidden;
            }
        }



        #region 拖拽改变窗体大小
        /// <summary>
        /// 窗体sizeChanged
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // The window handle first exists here, so the message hook can be attached now and not
            // in the constructor.
            base.OnSourceInitialized(e);
            // FromVisual gives null or a non-Hwnd source before the window is shown; the check
            // skips the hook in that case.
            HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            if (hwndSource != null)
                hwndSource.AddHook(WinProc);
        }
        /// <summary>
        /// 窗体消息
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private IntPtr WinProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Returns zero and never sets handled, so every message, including WM_EXITSIZEMOVE,
            // still goes on to WPF's normal processing; the hook only observes.
            IntPtr res = IntPtr.Zero;
            //窗体拉伸完成
            if (msg == WM_EXITSIZEMOVE)
            {
                // Width and Height are doubles and the cast cuts off the fraction, for example
                // 800.6 becomes 800.
                LastWidth = (int)Width;
                LastHeight = (int)Height;
            }
            return res;
        }
        #endregion

        #region 顶部菜单拖拽和最大最小化
        /// <summary>
        /// 拖动背景拉窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Boder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws when the left mouse button is not pressed at the moment of the call
            // (for example on a right click), and the empty catch discards that.
            try
            {
                this.DragMove();
            }
            catch (Exception ex)
            {
            }

        }
        /// <summary>
        /// 最小化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void reduce_click(object sender, RoutedEventArgs e)
        {
            // Only minimizes; setView and the event handler restore it later.
            this.WindowState = WindowState.Minimized;
        }
        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void close_click(object sender, RoutedEventArgs e)
        {
            // Close runs the Closed handler, which removes the bus subscription, before the
            // process ends.
            Close(); //关闭当前窗口
            // Ends the whole process with exit code 0, including any other open windows such as
            // dialogs or the login window.
            Environment.Exit(0); //关闭程序
        }
        #endregion

        #region 设置界面
        /// <summary>
        /// Shows page 1 to 7 (tools, mine, settings, recharge, version, code, playback). Each case
        /// creates a new control, so a page's earlier state is lost when it is opened again, and
        /// colours all seven menu items so exactly one has the highlight background, the "true"
        /// icon and white text. Any other number leaves content and menu unchanged, though the
        /// minimized window is still restored.
        /// </summary>
        private void setView(int type)
        {
            switch (type)
            {
                // Every case sets the same 21 properties (border, icon, text for seven items), so
                // adding a menu item means adding three lines to every case.
                case 1://字幕转换
                    // Replaces the previous page instance; it is no longer referenced from here.
                    content.Content = new Control.ToolsControl();
                    brFunction.Background = OftenUtils.GetColorBrush("#0FE3BD");
                    igFunction.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_function_true.png");
                    tbFunction.Foreground = OftenUtils.GetColorBrush("#ffffff");
                    brMine.Background = OftenUtils.GetColorBrush("#ffffff");
                    igMine.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_mine_false.png");
                    tbMine.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brSet.Background = OftenUtils.GetColorBrush("#ffffff");
                    igSet.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_set_false.png");
                    tbSet.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brRecharge.Background = OftenUtils.GetColorBrush("#ffffff");
                    igRecharge.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_recharge_false.png");
                    tbRecharge.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brVersion.Background = OftenUtils.GetColorBrush("#ffffff");
                    igVersion.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_version_false.png");
                    tbVersion.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brStudy.Background = OftenUtils.GetColorBrush("#ffffff");
                    igStudy.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_study_false.png");
                    tbStudy.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brPlay.Background = OftenUtils.GetColorBrush("#ffffff");
                    igPlay.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_play_false.png");
                    tbPlay.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    break;
                case 2://我的
                    content.Content = new Control.MineControl();
                    brFunction.Background = OftenUtils.GetColorBrush("#ffffff");
                    igFunction.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_function_false.png");
                    tbFunction.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brMine.Background = OftenUtils.GetColorBrush("#0FE3BD");
                    igMine.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_mine_true.png");
                    tbMine.Foreground = OftenUtils.GetColorBrush("#ffffff");
                    brSet.Background = OftenUtils.GetColorBrush("#ffffff");
                    igSet.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_set_false.png");
                    tbSet.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brRecharge.Background = OftenUtils.GetColorBrush("#ffffff");
                    igRecharge.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_recharge_false.png");
                    tbRecharge.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brVersion.Background = OftenUtils.GetColorBrush("#ffffff");
                    igVersion.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_version_false.png");
                    tbVersion.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brStudy.Background = OftenUtils.GetColorBrush("#ffffff");
                    igStudy.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_study_false.png");
                    tbStudy.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brPlay.Background = OftenUtils.GetColorBrush("#ffffff");
                    igPlay.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_play_false.png");
                    tbPlay.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    break;
                case 3://设置
                    content.Content = new Control.SettingControl();
                    brFunction.Background = OftenUtils.GetColorBrush("#ffffff");
                    igFunction.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_function_false.png");
                    tbFunction.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brMine.Background = OftenUtils.GetColorBrush("#ffffff");
                    igMine.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_mine_false.png");
                    tbMine.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brSet.Background = OftenUtils.GetColorBrush("#0FE3BD");
                    igSet.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_set_true.png");
                    tbSet.Foreground = OftenUtils.GetColorBrush("#ffffff");
                    brRecharge.Background = OftenUtils.GetColorBrush("#ffffff");
                    igRecharge.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_recharge_false.png");
                    tbRecharge.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brVersion.Background = OftenUtils.GetColorBrush("#ffffff");
                    igVersion.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_version_false.png");
                    tbVersion.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brStudy.Background = OftenUtils.GetColorBrush("#ffffff");
                    igStudy.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_study_false.png");
                    tbStudy.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brPlay.Background = OftenUtils.GetColorBrush("#ffffff");
                    igPlay.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_play_false.png");
                    tbPlay.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    break;
                case 4://充值
                    content.Content = new Control.Member.MemberControl();
                    brFunction.Background = OftenUtils.GetColorBrush("#ffffff");
                    igFunction.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_function_false.png");
                    tbFunction.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brMine.Background = OftenUtils.GetColorBrush("#ffffff");
                    igMine.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_mine_false.png");
                    tbMine.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brSet.Background = OftenUtils.GetColorBrush("#ffffff");
                    igSet.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_set_false.png");
                    tbSet.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brRecharge.Background = OftenUtils.GetColorBrush("#0FE3BD");
                    igRecharge.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_recharge_true.png");
                    tbRecharge.Foreground = OftenUtils.GetColorBrush("#ffffff");
                    brVersion.Background = OftenUtils.GetColorBrush("#ffffff");
                    igVersion.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_version_false.png");
                    tbVersion.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brStudy.Background = OftenUtils.GetColorBrush("#ffffff");
                    igStudy.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_study_false.png");
                    tbStudy.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brPlay.Background = OftenUtils.GetColorBrush("#ffffff");
                    igPlay.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_play_false.png");
                    tbPlay.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    break;
                case 5://版本
                    content.Content = new Control.VersionControl();
                    brFunction.Background = OftenUtils.GetColorBrush("#ffffff");
                    igFunction.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_function_false.png");
                    tbFunction.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brMine.Background = OftenUtils.GetColorBrush("#ffffff");
                    igMine.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_mine_false.png");
                    tbMine.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brSet.Background = OftenUtils.GetColorBrush("#ffffff");
                    igSet.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_set_false.png");
                    tbSet.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brRecharge.Background = OftenUtils.GetColorBrush("#ffffff");
                    igRecharge.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_recharge_false.png");
                    tbRecharge.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brVersion.Background = OftenUtils.GetColorBrush("#0FE3BD");
                    igVersion.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_version_true.png");
                    tbVersion.Foreground = OftenUtils.GetColorBrush("#ffffff");
                    brStudy.Background = OftenUtils.GetColorBrush("#ffffff");
                    igStudy.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_study_false.png");
                    tbStudy.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brPlay.Background = OftenUtils.GetColorBrush("#ffffff");
                    igPlay.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_play_false.png");
                    tbPlay.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    break;
                case 6://识别码
                    content.Content = new Control.CodeControl();
                    brFunction.Background = OftenUtils.GetColorBrush("#ffffff");
                    igFunction.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_function_false.png");
                    tbFunction.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brMine.Background = OftenUtils.GetColorBrush("#ffffff");
                    igMine.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_mine_false.png");
                    tbMine.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brSet.Background = OftenUtils.GetColorBrush("#ffffff");
                    igSet.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_set_false.png");
                    tbSet.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brRecharge.Background = OftenUtils.GetColorBrush("#ffffff");
                    igRecharge.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_recharge_false.png");
                    tbRecharge.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brVersion.Background = OftenUtils.GetColorBrush("#ffffff");
                    igVersion.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_version_false.png");
                    tbVersion.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brStudy.Background = OftenUtils.GetColorBrush("#0FE3BD");
                    igStudy.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_study_true.png");
                    tbStudy.Foreground = OftenUtils.GetColorBrush("#ffffff");
                    brPlay.Background = OftenUtils.GetColorBrush("#ffffff");
                    igPlay.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_play_false.png");
                    tbPlay.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    break;
                case 7://语音播报
                    content.Content = new Control.PlayControl();
                    brFunction.Background = OftenUtils.GetColorBrush("#ffffff");
                    igFunction.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_function_false.png");
                    tbFunction.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brMine.Background = OftenUtils.GetColorBrush("#ffffff");
                    igMine.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_mine_false.png");
                    tbMine.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brSet.Background = OftenUtils.GetColorBrush("#ffffff");
                    igSet.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_set_false.png");
                    tbSet.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brRecharge.Background = OftenUtils.GetColorBrush("#ffffff");
                    igRecharge.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_recharge_false.png");
                    tbRecharge.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brVersion.Background = OftenUtils.GetColorBrush("#ffffff");
                    igVersion.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_version_false.png");
                    tbVersion.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brStudy.Background = OftenUtils.GetColorBrush("#ffffff");
                    igStudy.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_study_false.png");
                    tbStudy.Foreground = OftenUtils.GetColorBrush("#B3000000");
                    brPlay.Background = OftenUtils.GetColorBrush("#0FE3BD");
                    igPlay.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/main_play_true.png");
                    tbPlay.Foreground = OftenUtils.GetColorBrush("#ffffff");
                    break;
            }
            // Runs after any case, so navigation requested while minimized, for example from a bus
            // message, brings the window back.
            if (this.WindowState == WindowState.Minimized)
            {
                // Restoring alone does not move the window in front of others, so it is then
                // activated.
                this.WindowState = WindowState.Normal;
                // 将窗口提到最顶层
                this.Activate();
            }
        }

        #endregion

        //点击用户名
        private async void user_name_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Reads the stored user off the UI thread, as setUserView does.
            UserBean userBean = null;
            await Task.Run(() =>
            {
                userBean = UserManager.Instance.GetBasicData();
            });
            // Clicking the name only does something when logged out; a logged-in click does
            // nothing.
            if (userBean == null || userBean.IsLogin != 1)
            {
                // The login window is shown before this one closes, so the app always has an open
                // window at that moment.
                new LoginWindow().Show();
                Close();
            }
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        private async void GetUserInfo()
        {
            // Everything, including the network call and the save, sits in one try, so a failure
            // anywhere is logged and the window keeps running.
            try
            {
                // Fetches the profile from the user-info endpoint; the response carries IsSucceed,
                // Message and a typed Result.
                BaseResponse<UserInfoBean> response = await HttpUtils.BaseGetAsync<UserInfoBean>(Contant.HttpUrl.UserInfo);

                // A null response or one marked failed skips the update; only the token-error
                // message then changes the UI.
                if (response != null && response.IsSucceed)
                {
                    UserInfoBean userInfoBean = response.Result;
                    if (userInfoBean != null)
                    {
                        string userId = userInfoBean.Id;
                        string photo = userInfoBean.Avatar;
                        string nickName = userInfoBean.NickName;
                        string code = "";
                        // ParentStudentCode stays an empty string, not null, when the server sends
                        // none.
                        if (!string.IsNullOrEmpty(userInfoBean.ParentStudentCode))
                        {
                            code = userInfoBean.ParentStudentCode;
                        }
                        // Defaults of zero stand for "no package" when VipInfos or a tariff type
                        // is missing.
                        int vipType = 0;
                        double vipValue = 0.00;
                        int vipDuration = 0;
                        // Balance comes straight from ResidualPoint and is saved as the
                        // provisional point value.
                        double provisionalPoint = userInfoBean.ResidualPoint;
                        double singlePoint4 = 0;
                        double singlePoint5 = 0;

                        int vipType4Duration = 0;
                        int singleType7Duration = 0;

                        // VipInfos is a single tariff entry giving the membership type, duration
                        // and point value.
                        UserInfoBean.TariffInfo tariffInfoDTOBean = userInfoBean.VipInfos;
                        if (tariffInfoDTOBean != null)
                        {
                            vipType = tariffInfoDTOBean.Type;
                            vipDuration = tariffInfoDTOBean.Duration;
                            vipValue = tariffInfoDTOBean.Point;
                        }

                        // TariffInfos holds per-type entries; types 4 and 7 give durations, types
                        // 5 and 6 give point values, and any other type is ignored.
                        List<UserInfoBean.TariffInfo> singleTariffList = userInfoBean.TariffInfos;
                        if (singleTariffList != null && singleTariffList.Count > 0)
                        {
                            // If a type appears twice, the later entry overwrites the earlier one.
                            foreach (UserInfoBean.TariffInfo singleTariffDTORequestBean in singleTariffList)
                            {
                                if (singleTariffDTORequestBean.Type == 4)
                                {
                                    vipType4Duration = singleTariffDTORequestBean.Duration;
                                }
                                else if (singleTariffDTORequestBean.Type == 5)
                                {
                                    // Example: entries {Type 5, Point 3.5} and {Type 6, Point 2}
                                    // leave singlePoint5 = 3.5 and singlePoint4 = 2.
                                    singlePoint5 = singleTariffDTORequestBean.Point;
                                }
                                else if (singleTariffDTORequestBean.Type == 6)
                                {
                                    // Type 6 goes into singlePoint4, and that order is kept in the
                                    // UpdateData call below.
                                    singlePoint4 = singleTariffDTORequestBean.Point;
                                }
                                else if (singleTariffDTORequestBean.Type == 7)
                                {
                                    singleType7Duration = singleTariffDTORequestBean.Duration;
                                }
                            }
                        }
                        //保存用户信息
                        await UserManager.Instance.UpdateData(userId, Config.True, photo, nickName, code, vipType, vipValue, vipDuration, provisionalPoint, singlePoint4, singlePoint5, vipType4Duration, singleType7Duration);
                    }
                }
                else if (response?.Message == Config.TokenError)
                {
                    // On a token error only the header is reset; stored data is not cleared and
                    // the current page stays.
                    SetLogoutView();
                }
            }
            catch (Exception ex)
            {
                // The exception text is written to the local log together with the fixed message.
                OftenUtils.InsertLog("开始翻译时发生异常", ex.ToString());
            }

        }
        /// <summary>
        /// 获取版本更新
        /// </summary>
        private async void getVersion()
        {
            // Update check; it has no try/catch, so anything thrown here ends the async void call.
            BaseResponse<VersionBean> response = await HttpUtils.BaseGetAsync<VersionBean>(Contant.HttpUrl.GetVersion);
            // A failed or null response means no prompt.
            if (response != null && response.IsSucceed)
            {
                VersionBean versionBean = response.Result;
                // The server must flag the release as enabled before any comparison is made.
                if (versionBean != null && versionBean.Enable == true)
                {
                    // The installed version number comes from settings and is compared as an
                    // integer.
                    int versionCode = Convert.ToInt32(SettingTagUtils.GetKeyValue(Config.VersionCode));
                    // Example: installed 12 and server 13 shows the prompt; 13 and 13 does not, so
                    // equal versions never prompt.
                    if (versionCode < versionBean.Code)
                    {
                        // Passes the release notes, the download-link button text, the package
                        // value and the force flag to the dialog; what forcing does is up to the
                        // dialog.
                        TipsCommonWindow tipsCommonWindow = new TipsCommonWindow(1, "提示", versionBean.Content, "复制链接，网页下载", versionBean.Package, (bool)versionBean.IsForce);
                        // Modal, so this window is blocked until the update dialog is closed.
                        var result = tipsCommonWindow.ShowDialog();
                    }
                }
            }
        }


        /// <summary>
        /// Resets only the header to its logged-out look; stored user data, the open page and the
        /// window are left as they are. Used by the bus message with type 0 and on a token error.
        /// </summary>
        public void SetLogoutView()
        {
            // Same default avatar path as the other logged-out branches.
            igHead.Source = OftenUtils.GetImgBitmap(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_mw.png");
            brLogOut.Visibility = Visibility.Hidden;
            brLogOff.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 退出登录 ,注销账户
        /// </summary>
        public void IsLogout(bool isLogout)
        {
            //清除用户信息
            OftenUtils.ClearData();
            //重置头像和用户名
            setUserView();
            //隐藏主页面
            Close();
            //展示登录页面
            LoginWindow loginWindow = new LoginWindow();
            // The login window opens after this one has closed; setUserView's async continuation
            // can still run later on the closed window's controls.
            loginWindow.Show();
            //友情提醒
            if (isLogout)
            {
                // true comes from the logout button and shows the logout-succeeded toast.
                OftenUtils.ShowToast("退出登录成功");
            }
            else
            {
                // false comes from the bus message with type 1 and shows the account-cancelled
                // toast.
                OftenUtils.ShowToast("注销账号成功");
            }
        }

        /// <summary>
        /// Shows the recharge prompt at most once per calendar day. A stored day that differs from
        /// today resets the shown flag to false, and the prompt appears only while that flag is
        /// false and the logged-in user has less than 10 points in either balance. This method only
        /// reads the stored day and only resets the flag, so both must be written elsewhere for the
        /// once-a-day limit to hold.
        /// </summary>
        private async void ShowGuided()
        {

            // Today's date as an eight-digit year-month-day string, compared as plain text with
            // the stored day.
            string currentDateString = DateTime.Now.ToString("yyyyMMdd");
            string nowTime = SettingTagUtils.GetKeyValue(Config.NOW_TIME);
            // Any mismatch, including no stored day, counts as a new day.
            if (!currentDateString.Equals(nowTime))
            {
                // Reset to the false value, so the check below lets the prompt through again.
                SettingTagUtils.UpdateAppConfig(Config.IS_SHOW, Config.IsFalse);
            }
            // When the flag reads true the prompt is skipped for the rest of the day.
            if (!Convert.ToBoolean(SettingTagUtils.GetKeyValue(Config.IS_SHOW)))
            {
                UserBean userBean = null;
                // 将数据库读取操作放在后台线程执行
                await Task.Run(() =>
                {
                    // Reads the stored user again off the UI thread, not the values fetched by
                    // GetUserInfo.
                    userBean = UserManager.Instance.GetBasicData();
                });
                if (userBean != null)
                {
                    if (userBean.IsLogin == 1)
                    {
                        // Either balance below 10 is enough. Example: provisional 12 and residual
                        // 8 shows the prompt, while 10 and 10 does not.
                        if (userBean.ProvisionalPoint < 10 || userBean.ResidualPoint < 10)
                        {
                            // Non-modal, so the main window stays usable while the prompt is open.
                            new GuidedRechargeWindow().Show();
                        }
                    }
                }
            }

        }

        //显示主界面
        private async void brFunction_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Menu items 1 to 5 need a login; the check is awaited so the UI thread is not
            // blocked.
            if (!await OftenUtils.IsLoginAsync())
            {
                // When not logged in, a toast is shown and the page does not change.
                OftenUtils.ShowToast("请先登录！");
                return;
            }
            // The tools page is rebuilt even if it is already shown.
            setView(1);
        }

        //显示我的界面
        private async void brMine_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!await OftenUtils.IsLoginAsync())
            {
                OftenUtils.ShowToast("请先登录！");
                return;
            }
            // Same login gate as the tools item, then the Mine page.
            setView(2);
        }

        //进入設置
        private async void brSet_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!await OftenUtils.IsLoginAsync())
            {
                OftenUtils.ShowToast("请先登录！");
                return;
            }
            // Same login gate, then the settings page.
            setView(3);
        }

        //进入充值
        private async void brRecharge_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!await OftenUtils.IsLoginAsync())
            {
                OftenUtils.ShowToast("请先登录！");
                return;
            }
            // Same login gate, then the recharge page, which bus message type 4 also opens.
            setView(4);
        }

        //进入版本
        private async void brVersion_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!await OftenUtils.IsLoginAsync())
            {
                OftenUtils.ShowToast("请先登录！");
                return;
            }
            // Same login gate, then the version page.
            setView(5);
        }

        //进入识别码
        private void brStudy_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Unlike the items above, the code page opens without a login check.
            setView(6);
        }

        //进入语音播报
        private void brPlay_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The playback page also opens without a login check.
            setView(7);
        }
        //退出登录
        private void brLogOut_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Logout button: clears data, closes the window, opens login and shows the logout
            // toast.
            IsLogout(true);
        }
        //注销账户
        private void brLogOff_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The account-cancel dialog only opens here; this handler does nothing after it
            // closes, so any logout after cancelling must come from the bus message.
            LogOffWindow logOffWindow = new LogOffWindow();
            // Modal, so this window is blocked until the dialog is closed.
            logOffWindow.ShowDialog();
        }
    }
}
