/*
 * Dialog for redeeming a study card code. One border closes the window; the other sends the typed
 * code to the server inside BaseLoadingWindow.ShowAsync and reports the outcome by toast. The
 * window stays open after a successful redemption, and only the close border closes it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;

namespace WpfAppTest.dialog
{
    /// <summary>
    /// BindStudyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BindStudyWindow : Window
    {
        public BindStudyWindow()
        {
            InitializeComponent();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            useStudyCode();
        }

        /// <summary>
        /// An empty code stops with a toast before any request. Otherwise brSure stays disabled
        /// while the request runs, and each of the three outcomes (success, server error, null
        /// result) enables it again.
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
                // The result type is object because only IsSucceed and Message are read; any
                // payload the server returns is ignored.
                var result = await HttpUtils.BaseGetAsync<object>(HttpUrl.UserCode, parameters);

                // Result handling runs on the window's Dispatcher because it touches brSure and
                // shows toasts.
                await this.Dispatcher.InvokeAsync(() =>
                {
                    if (result != null)
                    {
                        if (result.IsSucceed)
                        {
                            OftenUtils.ShowToast("激活成功，已赠送您5个妙蛙币，更多活动请咨询微信客服mellavan");
                            // After success the user info is reloaded through OftenUtils; the
                            // dialog itself is left open for another code.
                            OftenUtils.GetUserInfo( );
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
    }
}
