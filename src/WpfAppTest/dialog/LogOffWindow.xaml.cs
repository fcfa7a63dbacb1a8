/*
 * Confirmation dialog for closing the user's account. The image and the border just close it,
 * while the text block sends the log-off request. On success the result is broadcast on
 * SimpleEventBus as an EventMain with MainType 1 for subscribers to act on, and the window closes.
 */
using System;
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
    /// LogOffWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LogOffWindow : Window
    {
        public LogOffWindow()
        {
            InitializeComponent();
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
           postLogOff();
        }

        private async void postLogOff()
        {
            // Disabling tbLogOff first stops a second click from sending another request while
            // this one runs. It is re-enabled only on failure, since success closes the window.
            tbLogOff.IsEnabled = false;

            await BaseLoadingWindow.ShowAsync(async () =>
            {
                // A null result is treated as a failed request and gets a generic toast; IsSucceed
                // false shows the server's Message instead.
                var result = await HttpUtils.BaseGetAsync<bool>(HttpUrl.LogOffAccount);
                await this.Dispatcher.InvokeAsync(() =>
                {
                    if (result != null)
                    {
                        if (result.IsSucceed)
                        {
                            // IsSend true with MainType 1 is what subscribers receive; apart from
                            // this event the window only closes itself.
                            FentaLia.Common.SimpleEventBus.Publish(new FentaLia.Model.EventMain() { IsSend = true, MainType = 1 });
                            this.Close();
                        }
                        else
                        {
                            OftenUtils.ShowToast(result.Message);
                            tbLogOff.IsEnabled = true;
                        }
                    }
                    else
                    {
                        OftenUtils.ShowToast("注销失败");
                        tbLogOff.IsEnabled = true;
                    }
                });
            });
        }
    }
}
