/*
 * Backs a user control that shows contact details and redeems a study card code. Construction
 * starts a load of the contact list that is not awaited. Each entry either fills the email or
 * WeChat text block or is saved to app config. Clicking the confirm border sends the typed code to
 * the server. Both requests run inside BaseLoadingWindow.ShowAsync and apply their results through
 * the control's Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;

namespace WpfAppTest.Control
{
    /// <summary>
    /// CodeControl.xaml 的交互逻辑
    /// </summary>
    public partial class CodeControl : UserControl
    {
        public CodeControl()
        {
            InitializeComponent();
            // Called without await, so the constructor returns and the control can be shown before
            // the contact list arrives; until then the text blocks keep whatever the XAML gives
            // them.
            GetLinkUs();
        }

        private async void GetLinkUs()
        {
            await BaseLoadingWindow.ShowAsync(async () =>
            {
                // Fetches the contact entries as a list; a null result or IsSucceed false leaves
                // every field unchanged and shows nothing.
                var result = await HttpUtils.BaseGetAsync<List<LinkUs>>(HttpUrl.GetLinkUs, null, false);
                await this.Dispatcher.InvokeAsync(() =>
                {
                    if (result != null)
                    {
                        if(result.IsSucceed)
                        {
                            // Entries are applied in list order, so if two share a ChatType the
                            // later one wins; entries whose ChatType is not 1, 3 or 4 are ignored.
                            foreach (var item in result.Result)
                            {
                                if (item.ChatType == 1)//邮箱
                                {
                                    // Title and Value are joined with no separator, e.g. Title
                                    // "Mail: " and Value "abc" give "Mail: abc".
                                    tbEmail.Text = item.Title + item.Value;
                                }
                                else if (item.ChatType == 3)//微信
                                {
                                    tbWechat.Text = item.Title + item.Value;
                                }
                                else if (item.ChatType == 4)//企业微信
                                {
                                    var appValue = item.Value;
                                    // This entry is not displayed; only its Value is stored under
                                    // the Config.QyWx setting.
                                    SettingTagUtils.UpdateAppConfig(Config.QyWx,appValue);
                                }
                            }
                        }
                    }
                });
            });
        }
        /// <summary>
        /// Redeems the typed card code: an empty box shows a toast and sends nothing; otherwise
        /// brSure is disabled during the request so repeated clicks cannot resend it, and each
        /// result branch below enables it again.
        /// </summary>
        private async void useStudyCode()
        {
            string code = this.studyCode.Text;
            if (string.IsNullOrEmpty(code))
            {
                OftenUtils.ShowToast("请输入卡号后再激活！");
                return;
            }
            var parameters = new Dictionary<string, string>
                    {
                        { "code",code }
                    };
            brSure.IsEnabled = false;

            await BaseLoadingWindow.ShowAsync(async () =>
            {
                // Sends the code as the "code" parameter; a null result is treated as a failed
                // request, while IsSucceed false shows the server's Message.
                var result = await HttpUtils.BaseGetAsync<object>(HttpUrl.UserCode, parameters);

                await this.Dispatcher.InvokeAsync(() =>
                {
                    if (result != null)
                    {
                        if (result.IsSucceed)
                        {
                            OftenUtils.ShowToast("激活成功，已赠送您5个妙蛙币，更多活动请咨询微信客服mellavan");
                            // Refreshes the user info through OftenUtils once the server accepts
                            // the code.
                            OftenUtils.GetUserInfo();
                            brSure.IsEnabled = true;
                        }
                        else
                        {
                            OftenUtils.ShowToast(result.Message);
                            brSure.IsEnabled = true;
                        }
                    }
                    else
                    {
                        OftenUtils.ShowToast("获取支付失败");
                        brSure.IsEnabled = true;
                    }
                });
            });
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the customer service window modally; this handler returns only after that
            // window is closed.
            var customerServiceWindow = new WpfAppTest.MineWindow.CustomerServiceWindow();
            customerServiceWindow.ShowDialog();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            useStudyCode();
        }
    }
}
