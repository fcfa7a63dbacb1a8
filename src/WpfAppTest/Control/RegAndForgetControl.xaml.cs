/*
 * Handles phone registration and password reset on one page, chosen by isReg. The country box
 * supplies the dialing code held in number. The code button checks the phone field and opens human
 * verification, and phoneSendCode uses the returned token to request an SMS code. Submission
 * checks the phone, code and password, posts to the register or reset endpoint, and on success
 * returns to account login.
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
    /// RegAndForgetControl.xaml 的交互逻辑：手机验证码注册 / 重设密码
    /// </summary>
    public partial class RegAndForgetControl : UserControl
    {
        private LoginWindow loginWindow;
        /// <summary>
        /// Fixed at construction; it picks both the endpoint and the success message.
        /// </summary>
        private bool isReg;
        /// <summary>
        /// The dialing code without a plus sign; it starts at 86 and follows the country selection.
        /// </summary>
        private string number = "86";

        public RegAndForgetControl(LoginWindow loginWindow, bool isReg)
        {
            InitializeComponent();
            this.loginWindow = loginWindow;
            this.isReg = isReg;
            cb_country.ItemsSource = OftenUtils.getCountryList();
            cb_country.SelectedValuePath = "Value";
            cb_country.DisplayMemberPath = "Name";
            // SelectedValuePath is Value, so this selects the entry whose Value equals number, if
            // one exists, and the selection handler then shows it.
            cb_country.SelectedValue = number;
        }

        private void cb_country_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The cast assumes every list entry is a CheckBoxItem and that an item is selected.
            CheckBoxItem item = (CheckBoxItem)cb_country.SelectedItem;
            number = item.Value;
            // Example: a selected Value of 86 shows +86.
            tbNum.Text = "+" + number;
        }

        private void bd_code_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ("" == phone.Text)
            {
                OftenUtils.ShowToast("请输入手机号");
                return;
            }
            loginWindow.showWeb();
        }

        /// <summary>
        /// 传入验证码，发送短信验证码
        /// </summary>
        public async void phoneSendCode(string validate)
        {
            var parameters = new Dictionary<string, string>();
            parameters.Add("mobile", phone.Text);
            // Sent without the plus sign, for example 86.
            parameters.Add("country", number);
            parameters.Add("validate", validate);
            // Stays disabled until the request settles; after a successful send it stays off
            // through the 60-second wait, and after a failure it comes back at once.
            bd_code.IsEnabled = false;
            await BaseLoadingWindow.ShowAsync(async () =>
            {
                BaseResponse<object> baseResponse = await HttpUtils.BaseGetAsync<object>(HttpUrl.SendCode, parameters, false, 30);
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
                    bd_code.IsEnabled = true;
                });
            });
        }

        /// <summary>
        /// 提交：注册或重设密码，成功后回到账号登录
        /// </summary>
        private async void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ("" == phone.Text)
            {
                OftenUtils.ShowToast("请输入手机号");
                return;
            }
            // Exactly six characters are required, with the same rule as email login.
            if (code.Text.Length != 6)
            {
                OftenUtils.ShowToast("请输入正确的验证码");
                return;
            }
            if ("" == password.Password)
            {
                OftenUtils.ShowToast("请输入密码");
                return;
            }
            // The body carries the country code without a plus sign and has no verification token,
            // unlike the SMS request.
            JsonObject json = new JsonObject
            {
                { "account", phone.Text }, {"country",number }, { "verificationCode", code.Text }, { "password", password.Password },
            };
            string jsonStr = json.ToString();
            // Disabled during the request and re-enabled before the result is handled.
            sure.IsEnabled = false;
            await BaseLoadingWindow.ShowAsync(async () =>
            {
                BaseResponse<object> baseResponse = await HttpUtils.BasePost<object>(jsonStr, isReg ? HttpUrl.Register : HttpUrl.ForgetPassword, false, 30);
                await Dispatcher.InvokeAsync(() =>
                {
                    sure.IsEnabled = true;
                    if (baseResponse != null && baseResponse.IsSucceed)
                    {
                        OftenUtils.ShowToast(isReg ? "注册成功" : "修改成功");
                        // Returns to the account login view after either a registration or a
                        // reset.
                        loginWindow.setView(true);
                    }
                    else
                    {
                        OftenUtils.ShowToast(baseResponse?.Message ?? "提交失败");
                    }
                });
            });
        }

        private void Account_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            loginWindow.setView(true);
        }
    }
}
