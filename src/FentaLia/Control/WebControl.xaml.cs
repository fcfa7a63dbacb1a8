/*
 * Hosts a WebView2 page for a verification step inside LoginWindow and hands the token the page
 * returns to whichever login form is showing. The constructor's type chooses that form: 0 account
 * login, 1 register or forgot, 2 email, 3 phone. Setup creates a WebView2 environment with its own
 * user data folder, subscribes to page messages and navigates to the page. Any exception during
 * setup opens DownloadWebWindow instead.
 */
using Microsoft.Web.WebView2.Core;
using FentaLia.dialog;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using WpfAppTest;
using WpfAppTest.Common;
using WpfAppTest.Control;

namespace FentaLia.Control
{
    public partial class WebControl : UserControl
    {
        private LoginWindow loginWindow;
        /// <summary>
        /// Stays fixed after construction and decides which control type the message handler looks
        /// for.
        /// </summary>
        private int typeC = 0;
        public WebControl(LoginWindow loginWindow, int type)
        {
            InitializeComponent();
            this.loginWindow = loginWindow;
            typeC = type;
            InitializeWebView();
        }

        private async void InitializeWebView()
        {
            try
            {
                // A loading animation covers the view until navigation has been started.
                gifImage.Visibility = Visibility.Visible;
                // 使用 LocalApplicationData 文件夹
                string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // A fixed folder under LocalApplicationData, so the browser profile data is kept
                // between runs and shared by every instance.
                string userDataFolder = Path.Combine(localAppData, "MyWebView2Data");

                // 初始化 WebView2 并指定用户数据文件夹
                CoreWebView2Environment webView2Environment = await CoreWebView2Environment.CreateAsync(null, userDataFolder);

                // 确保 WebView2 控件已初始化
                await webView.EnsureCoreWebView2Async(webView2Environment);

                // Lets the window's own background show through until the page paints.
                webView.DefaultBackgroundColor = System.Drawing.Color.Transparent;
                // 确保 WebView2 控件已初始化
                await webView.EnsureCoreWebView2Async();
                // 订阅 WebMessageReceived 事件
                webView.CoreWebView2.WebMessageReceived += WebView_WebMessageReceived;
                webView.CoreWebView2.Navigate("https://captcha.example/");
                gifImage.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                // ShowDialog blocks until the user closes the dialog.
                DownloadWebWindow downloadWebWindow = new DownloadWebWindow();
                downloadWebWindow.ShowDialog();
            }
        }
        private async void WebView_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)//监听页面通讯
        {
            // The page is expected to post an object of the form type plus data.validate.
            string json = e.WebMessageAsJson; // 获取 JSON 字符串
            JObject messageObj = JObject.Parse(json);
            string type = messageObj["type"]?.ToString();
            // Any type other than "success" only shows a retry toast.
            if (type.Equals("success"))
            {
                string validate = messageObj["data"]?["validate"]?.ToString();
                // A missing or empty token is ignored without any message, and the web view stays
                // open.
                if (validate != null && validate.Length > 0)
                {
                    if (typeC == 0)
                    {
                        // The as cast yields null when the login window is showing a different
                        // control, and then nothing is done.
                        LoginControl loginControl = loginWindow.content.Content as LoginControl;
                        if (loginControl != null)
                        {
                            // The web view is hidden before the form method runs, so the form is
                            // back in front when it uses the token.
                            loginWindow.hideWeb();
                            loginControl.accountLogin(validate);
                        }
                    }
                    else if (typeC == 1)
                    {
                        RegAndForgetControl regAndForgetControl = loginWindow.content.Content as RegAndForgetControl;
                        if (regAndForgetControl != null)
                        {
                            loginWindow.hideWeb();
                            regAndForgetControl.phoneSendCode(validate);
                        }
                    }
                    else if (typeC == 2)
                    {
                        EmailLoginControl emailLoginControl = loginWindow.content.Content as EmailLoginControl;
                        if (emailLoginControl != null)
                        {
                            loginWindow.hideWeb();
                            emailLoginControl.emailSendCode(validate);
                        }
                    }
                    else if (typeC == 3)
                    {
                        PhoneLoginControl phoneLoginControl = loginWindow.content.Content as PhoneLoginControl;
                        if (phoneLoginControl != null)
                        {
                            loginWindow.hideWeb();
                            phoneLoginControl.phoneSendCode(validate);
                        }
                    }
                }
            }
            else
            {
                OftenUtils.ShowToast("验证出错，请刷新重新验证");
            }
        }

        /// <summary>
        /// Closes the verification view without passing any result.
        /// </summary>
        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            loginWindow.hideWeb();
        }

    }
}
