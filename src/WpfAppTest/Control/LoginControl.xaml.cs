/*
 * Handles password login and holds the login submission shared with email login. The login button
 * checks account and password, then opens human verification; accountLogin builds a type-0 body
 * with the returned token and calls PostLogin. PostLogin posts the body, stores the user locally,
 * updates the startup setting, and replaces the login window with the main window. The Forget,
 * Email and Phone handlers call setView with codes 1, 2 and 3.
 */
using FentaLia.Model;
using FentaLia.Sqlite;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;

namespace WpfAppTest.Control
{
    /// <summary>
    /// LoginControl.xaml 的交互逻辑：账号密码登录（先人机验证）
    /// </summary>
    public partial class LoginControl : UserControl
    {
        private LoginWindow loginWindow;

        public LoginControl(LoginWindow loginWindow)
        {
            InitializeComponent();
            this.loginWindow = loginWindow;
        }

        /// <summary>
        /// 登录：先打开人机验证，验证通过后 WebControl 回调 accountLogin
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ("" == account.Text)
            {
                OftenUtils.ShowToast("请输入账号");
                return;
            }
            if ("" == password.Password)
            {
                OftenUtils.ShowToast("请输入密码");
                return;
            }
            loginWindow.showWeb();
        }

        /// <summary>
        /// 传入验证码，账号登录
        /// </summary>
        public void accountLogin(string validate)
        {
            JsonObject json = new JsonObject
            {
                {"type","0"},
                { "account", account.Text }, { "password", password.Password }, { "validate", validate },{"osRegister",OftenUtils.GetOsRegister() },
            };
            PostLogin(loginWindow, login, json.ToString());
        }

        /// <summary>
        /// 提交登录，成功后保存用户并打开主界面（同手机验证登录）
        /// </summary>
        public static async void PostLogin(LoginWindow loginWindow, UIElement login, string jsonStr)
        {
            // Disabled so a double click cannot send two logins.
            login.IsEnabled = false;
            await BaseLoadingWindow.ShowAsync(async () =>
            {
                BaseResponse<LoginBean> baseResponse = await HttpUtils.BasePost<LoginBean>(jsonStr, HttpUrl.Login, false, 30);
                await loginWindow.Dispatcher.InvokeAsync(async () =>
                {
                    // Re-enabled before the result is checked, so the user can retry after any
                    // failure.
                    login.IsEnabled = true;
                    // A null response means the request itself failed; an unsuccessful one carries
                    // the server's message instead.
                    if (baseResponse == null)
                    {
                        OftenUtils.ShowToast("登录失败");
                    }
                    else if (!baseResponse.IsSucceed)
                    {
                        OftenUtils.ShowToast(baseResponse.Message);
                    }
                    else if (baseResponse.Result != null)
                    {
                        LoginBean bean = baseResponse.Result;
                        //保存数据库
                        await UserManager.Instance.InsertData(bean.Id, Config.True, bean.Avatar, bean.NickName, "", "", Config.TokenDesc + bean.Token);
                        OftenUtils.ShowToast("登录成功");
                        //更改启动方式
                        SettingTagUtils.UpdateAppConfig(Config.IsCreateLogin, Config.IsFalse);
                        new MainWindow(true).Show();
                        // The main window is shown before this one closes, so a window stays open
                        // throughout; under WPF's default shutdown mode, closing the last window
                        // would end the app.
                        loginWindow.Close();
                    }
                });
            });
        }

        private void Forget_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            loginWindow.setView(false, 1);
        }

        private void Email_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            loginWindow.setView(false, 2);
        }

        private void Phone_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            loginWindow.setView(false, 3);
        }
    }
}
