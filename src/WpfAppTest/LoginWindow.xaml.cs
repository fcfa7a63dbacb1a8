/*
 * Hosts interchangeable content controls for login. setView sets the title and swaps in a login,
 * forgot-password, email-login or phone-login control, each constructed with this window. The type
 * field remembers the mode of the last setView call, and showWeb passes it to a new WebControl;
 * hideWeb removes that control. At construction the window also fetches contact entries, shows two
 * of them as text and writes one to the app config. Closing the window ends the whole process.
 */
using FentaLia.Control;
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Printing;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Shell;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.Control;
using WpfAppTest.HttpUtis;
using WpfAppTest.MineWindow;
using WpfAppTest.Model;

namespace WpfAppTest
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// Every setView call overwrites this field, and a login call resets it to 0. showWeb reads
        /// it.
        /// </summary>
        private int type;

        public LoginWindow()
        {
            InitializeComponent();
            GetLinkUs();
            setView(true);
        }

        private void close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            // Ends the process after closing, so other open windows do not keep the application
            // running.
            Environment.Exit(0);
        }
        public void setView(bool isLogin, int type = 0)
        {
            this.type = type;
            if (isLogin)
            {
                this.title.Text = "账号验证登录";
                this.content.Content = new LoginControl(this);
            }
            else
            {
                // When isLogin is false, any type other than 1, 2 or 3 changes neither the title
                // nor the content, although this.type still records it.
                if (type == 1)
                {
                    this.title.Text = "忘记密码";
                    this.content.Content = new RegAndForgetControl(this, false);
                }
                else if (type == 2)
                {
                    this.title.Text = "邮箱验证登录";
                    this.content.Content = new EmailLoginControl(this);
                }
                else if (type == 3)
                {
                    this.title.Text = "手机验证登录";
                    this.content.Content = new PhoneLoginControl(this);
                }
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // 按住鼠标左键拖动窗口
                this.DragMove();
            }
            catch { }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            string url = e.Uri.AbsoluteUri;
            // 在浏览器中打开URL
            ProcessStartInfo psi = new ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true
            };
            // UseShellExecute lets the shell open the URL with the system's default handler.
            Process.Start(psi);
        }

        /// <summary>
        /// This is async void and is called from the constructor, so the window shows before the
        /// contacts arrive. A null or failed response leaves the text blocks unchanged and shows no
        /// message.
        /// </summary>
        private async void GetLinkUs()
        {
            await BaseLoadingWindow.ShowAsync(async () =>
            {
                BaseResponse<List<LinkUs>> responItem = await HttpUtils.BaseGetAsync<List<LinkUs>>(HttpUrl.GetLinkUs, null, false, 30);
                BaseResponse<List<LinkUs>> result = responItem;
                await Dispatcher.InvokeAsync(() =>
                {
                    if (result != null)
                    {
                        if (result.IsSucceed)
                        {
                            List<LinkUs> list = result.Result;
                            // ChatType 1 fills the email text, 3 fills the WeChat text and 4 is
                            // saved under Config.QyWx; other types are ignored. A later entry of
                            // the same type overwrites an earlier one.
                            foreach (var item in list)
                            {
                                if (item.ChatType == 1)
                                {
                                    tbEmail.Text = item.Title + item.Value;
                                }
                                else if (item.ChatType == 3)
                                {
                                    tbWechat.Text = item.Title + item.Value;
                                }
                                else if (item.ChatType == 4)
                                {
                                    string value = item.Value;
                                    SettingTagUtils.UpdateAppConfig(Config.QyWx, value);
                                }
                            }
                        }
                    }
                });
            });
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CustomerServiceWindow customerServiceWindow = new CustomerServiceWindow();
            customerServiceWindow.ShowDialog();
        }

        public void showWeb()
        {
            // A fresh WebControl is created on each call using the mode from the latest setView.
            this.webContent.Content = new WebControl(this, this.type);
            this.bdWeb.Visibility = Visibility.Visible;
        }

        public void hideWeb()
        {
            this.webContent.Content = null;
            // Hidden keeps the border's layout space reserved, and clearing the content releases
            // the WebControl.
            this.bdWeb.Visibility = Visibility.Hidden;

        }


    }
}
