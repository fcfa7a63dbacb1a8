/*
 * Runs the phone login form. The country combo box sets the dialing code held in number, and the
 * code button calls loginWindow.showWeb. phoneSendCode then requests an SMS code and starts a
 * 60-second DispatcherTimer countdown that keeps the button disabled. The login handler posts
 * phone, country and code as JSON, saves the returned user and token through UserManager, changes
 * the start-up setting and replaces the LoginWindow with a MainWindow. Each request runs inside
 * BaseLoadingWindow, with control updates sent back through the Dispatcher.
 */
using FentaLia.Common;
using FentaLia.Model;
using FentaLia.Sqlite;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;

namespace WpfAppTest.Control
{
    /// <summary>
    /// PhoneLoginControl.xaml 的交互逻辑
    /// </summary>
    public partial class PhoneLoginControl : UserControl
    {
        private LoginWindow loginWindow;
        /// <summary>
        /// Dialing code sent as "country" in both requests; it starts at "86" and is replaced by
        /// the Value of whichever cb_country item is selected.
        /// </summary>
        private string number = "86";
        /// <summary>
        /// Non-null only while a countdown runs; disTimer_Tick stops and clears it when the count
        /// reaches zero, and startTime creates a new one each time.
        /// </summary>
        private DispatcherTimer disTimer;
        /// <summary>
        /// Seconds left on the resend countdown, reset to 60 by startTime.
        /// </summary>
        private int countSecond = 60;

        public PhoneLoginControl(LoginWindow loginWindow)
        {
            InitializeComponent();
            this.loginWindow = loginWindow;
            setCheckBox();
        }


        /// <summary>
        /// 设置国家列表选项
        /// </summary>
        private void setCheckBox()
        {
            // SelectedValuePath "Value" makes SelectedValue match against each item's Value, so
            // setting it to number selects the item whose Value is "86", if the list holds one.
            // DisplayMemberPath shows each item's Name.
            cb_country.ItemsSource = OftenUtils.getCountryList();
            cb_country.SelectedValuePath = "Value";
            cb_country.DisplayMemberPath = "Name";
            cb_country.SelectedValue = number;
        }

        private void disTimer_Tick(object sender, EventArgs e)
        {
            // Because the count drops before the check, the first tick shows 59s, and the 60th
            // tick, about a minute after startTime, brings it to 0 and ends the countdown.
            countSecond--;
            if (countSecond > 0)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    code_desc.Content = "已发送（" + countSecond + "s）";
                }));
                // Disabling the button on every tick keeps it off for the whole countdown.
                bd_code.IsEnabled = false;

            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    code_desc.Content = "重新发送";
                }));
                bd_code.IsEnabled = true;
                // Stopping and clearing the timer leaves nothing ticking, so the next startTime
                // begins with a fresh timer.
                disTimer?.Stop();
                disTimer = null;

            }

        }

        private void startTime()
        {
            // A DispatcherTimer raises Tick on the dispatcher thread, which is why the Tick
            // handler can set control properties such as bd_code.IsEnabled directly.
            disTimer = new DispatcherTimer();
            countSecond = 60;
            disTimer.Tick += new EventHandler(disTimer_Tick);
            // 10,000,000 ticks of 100 ns each make a one-second interval.
            disTimer.Interval = new TimeSpan(10000000);
            disTimer.Start();
            // The label is set right away because the first Tick only arrives after one full
            // interval.
            code_desc.Content = "已发送（" + countSecond + "s）";
        }
        private void bd_code_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            string phoneStr = phone.Text.ToString();
            if ("" == phoneStr)
            {
                OftenUtils.ShowToast("请输入手机号");
                return;
            }
            // Only checks that the number is not empty before handing over to loginWindow.showWeb;
            // the SMS request itself is sent by phoneSendCode.
            loginWindow.showWeb();
        }


        /// <summary>
        /// 传入验证码，
        /// </summary>
        /// <param name="validate"></param>
        public async void phoneSendCode(string validate)
        {
            // validate is forwarded unchanged as the request's validate parameter, along with
            // mobile and the country code. The empty-number check is repeated here since this
            // public method can be called directly.
            string phoneStr = phone.Text.ToString();
            if ("" == phoneStr)
            {
                OftenUtils.ShowToast("请输入手机号");
                return;
            }
            // The button is disabled before the request so further clicks cannot resend while
            // waiting. It is re-enabled on a failed or null response; on success, startTime keeps
            // it disabled until the countdown ends.
            bd_code.IsEnabled = false;
            var parameters = new Dictionary<string, string>();

            parameters.Add("mobile", phoneStr);
            parameters.Add("country", number);
            parameters.Add("validate", validate);

            await BaseLoadingWindow.ShowAsync(async () =>
            {
                BaseResponse<object> baseResponse = await HttpUtils.BaseGetAsync<object>(HttpUrl.SendCode, parameters, false, 30);

                await Dispatcher.InvokeAsync(() =>
                {
                    if (baseResponse != null)
                    {
                        if (baseResponse.IsSucceed)
                        {
                            startTime();
                        }
                        else
                        {
                            OftenUtils.ShowToast(baseResponse.Message);
                            bd_code.IsEnabled = true;
                        }
                    }
                    else
                    {
                        OftenUtils.ShowToast("发送失败");
                        bd_code.IsEnabled = true;
                    }

                });
            });
        }

        private void cb_country_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Casts SelectedItem to CheckBoxItem, so the combo box must hold only CheckBoxItem
            // entries; tbNum then shows the code with a plus sign, for example "+86".
            CheckBoxItem item = (CheckBoxItem)cb_country.SelectedItem;
            number = item.Value;
            tbNum.Text = "+" + number;
        }

        /// <summary>
        /// 登录
        /// </summary>
        private async void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {


            string phoneNum = phone.Text;
            string codeStr = code.Text;

            if ("" == phoneNum)
            {
                OftenUtils.ShowToast("请输入手机号");
                return;
            }

            // The code must be exactly six characters long: "12345" or "1234567" stops here with a
            // toast, and no request is made.
            if (codeStr.Length != 6)
            {
                OftenUtils.ShowToast("请输入正确的验证码");
                return;
            }

            // The same codeStr is sent under both verificationCode and code, type is "1", and
            // osRegister comes from OftenUtils.GetOsRegister.
            JsonObject json = new JsonObject
            {
                {"type","1"},
                { "account", phoneNum }, {"country",number },{ "verificationCode", codeStr }, { "code", codeStr },{"osRegister",OftenUtils.GetOsRegister() },
            };

            string jsonStr = json.ToString();
            // The login button stays disabled while the request runs so it cannot be sent twice;
            // the failure branches re-enable it.
            login.IsEnabled = false;

            await BaseLoadingWindow.ShowAsync(async () =>
            {
                BaseResponse<LoginBean> baseResponse = await HttpUtils.BasePost<LoginBean>(jsonStr, HttpUrl.Login, false, 30);
                await Dispatcher.InvokeAsync(async () =>
                {
                    if (baseResponse != null)
                    {
                        if (baseResponse.IsSucceed)
                        {
                            LoginBean bean = baseResponse.Result;
                            if (bean != null)
                            {
                                // The stored token is Config.TokenDesc followed by the server's
                                // token, so the saved value carries that prefix.
                                string token = Config.TokenDesc + bean.Token;
                                //保存数据库
                                await UserManager.Instance.InsertData(bean.Id, Config.True, bean.Avatar, bean.NickName, "", "", token);
                                OftenUtils.ShowToast("登录成功");
                                login.IsEnabled = true;
                                //更改启动方式
                                SettingTagUtils.UpdateAppConfig(Config.IsCreateLogin, Config.IsFalse);
                                // MainWindow is shown before the login window closes;
                                // loginWindow?.Close does nothing if the reference is null.
                                new MainWindow(true).Show();
                                loginWindow?.Close();


                            }

                        }
                        else
                        {
                            OftenUtils.ShowToast(baseResponse.Message);
                            login.IsEnabled = true;
                        }


                    }
                    else
                    {
                        OftenUtils.ShowToast("登录失败");
                        login.IsEnabled = true;
                    }

                });
            });
        }


        /// <summary>
        /// 切换到wechat
        /// </summary>
        private void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            loginWindow.setView(true, 0);
        }
    }
}
