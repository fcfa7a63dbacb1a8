/*
 * Handles email verification-code login. The code button checks the email field and opens the
 * verification view, and once verification supplies a token, emailSendCode requests the email
 * code. The login button checks both fields and hands a type-2 JSON body to
 * LoginControl.PostLogin, which sends the request and switches to the main window.
 */
using FentaLia.Model;
using System.Text.Json.Nodes;
using System.Windows.Controls;
using System.Windows.Input;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;

namespace WpfAppTest.Control
{
    /// <summary>
    /// EmailLoginControl.xaml 的交互逻辑：邮箱验证码登录
    /// </summary>
    public partial class EmailLoginControl : UserControl
    {
        private LoginWindow loginWindow;

        public EmailLoginControl(LoginWindow loginWindow)
        {
            InitializeComponent();
            this.loginWindow = loginWindow;
        }

        private void bd_code_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only an empty field is rejected; the address format is not checked.
            if ("" == email.Text)
            {
                OftenUtils.ShowToast("请输入邮箱");
                return;
            }
            loginWindow.showWeb();
        }

        /// <summary>
        /// 传入验证码，发送邮箱验证码
        /// </summary>
        public async void emailSendCode(string validate)
        {
            var parameters = new Dictionary<string, string>();
            parameters.Add("email", email.Text);
            parameters.Add("validate", validate);
            // Disabled to block repeat sends until the request settles.
            bd_code.IsEnabled = false;
            await BaseLoadingWindow.ShowAsync(async () =>
            {
                BaseResponse<object> baseResponse = await HttpUtils.BaseGetAsync<object>(HttpUrl.SendEmailCode, parameters, false, 30);
                await Dispatcher.InvokeAsync(async () =>
                {
                    if (baseResponse != null && baseResponse.IsSucceed)
                    {
                        code_desc.Content = "已发送";
                        //60秒后可重新发送
                        await Task.Delay(60000);
                        code_desc.Content = "重新发送";
                    }
                    else
                    {
                        OftenUtils.ShowToast(baseResponse?.Message ?? "发送失败");
                    }
                    // On success this runs only after the 60-second wait, so the button stays off
                    // for that minute; on failure it comes back at once.
                    bd_code.IsEnabled = true;
                });
            });
        }

        /// <summary>
        /// 登录
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ("" == email.Text)
            {
                OftenUtils.ShowToast("请输入邮箱");
                return;
            }
            // Exactly six characters are required; whether they are digits is not checked.
            if (code.Text.Length != 6)
            {
                OftenUtils.ShowToast("请输入正确的验证码");
                return;
            }
            // The same code goes under both verificationCode and code; type is 2 here and 0 in the
            // password login.
            JsonObject json = new JsonObject
            {
                {"type","2"},
                { "account", email.Text }, { "verificationCode", code.Text }, { "code", code.Text },{"osRegister",OftenUtils.GetOsRegister() },
            };
            LoginControl.PostLogin(loginWindow, login, json.ToString());
        }

        private void Account_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The register and reset pages use the same call to return here.
            loginWindow.setView(true);
        }
    }
}
