/*
 * Fetches the first page of up to 20 bound users from the server while a loading window is shown,
 * then fills the list view and a total-count label on the UI thread. The constructor starts the
 * load, so the request runs as soon as the window is built. An empty result shows the no-data
 * panel, and a failed or unsuccessful response also raises a toast. Clicking the close image
 * closes the window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;

namespace WpfAppTest.study
{
    /// <summary>
    /// BindUserWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BindUserWindow : Window
    {
        public BindUserWindow()
        {
            InitializeComponent();
            getData();
        }

        private async void getData()
        {
            // Only page 1 with a page size of 20 is requested here, and nothing in this window
            // asks for later pages.
            Dictionary<string, string> parameters = new()
            {
                { "pageIndex", "1" },
                { "pageSize", "20" }
            };
            await BaseLoadingWindow.ShowAsync(async () =>
            {
                BaseResponse<BindUserBean> baseResponse = await HttpUtils.BaseGetAsync<BindUserBean>(HttpUrl.GetBindUser, parameters);
                // Controls may only be changed on the UI thread, so the response is applied
                // through the dispatcher.
                await this.Dispatcher.InvokeAsync(() =>
                {
                    if (baseResponse != null)
                    {
                        if (baseResponse.IsSucceed)
                        {
                            if (baseResponse.Result != null)
                            {
                                // The count is written before Items is checked, so the label can
                                // show a number while the no-data panel is visible.
                                string num = baseResponse.Result.TotalCount.ToString();
                                tbNum.Text = num;
                                if (baseResponse.Result.Items != null)
                                {
                                    listView.ItemsSource = baseResponse.Result.Items;
                                    gdNoData.Visibility = Visibility.Hidden;
                                }
                                else
                                {
                                    gdNoData.Visibility = Visibility.Visible;
                                }
                            }
                            else
                            {
                                gdNoData.Visibility = Visibility.Visible;
                            }
                        }
                        else
                        {
                            // An unsuccessful response shows the server's own message; a null
                            // response gets a generic network-failure toast instead.
                            OftenUtils.ShowToast(baseResponse.Message);
                            gdNoData.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        OftenUtils.ShowToast("网络请求失败，请稍后重试");
                        gdNoData.Visibility = Visibility.Visible;
                    }
                });
            });
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
