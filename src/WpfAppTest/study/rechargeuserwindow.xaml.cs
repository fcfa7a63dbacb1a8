/*
 * Window listing the first page of entries from GetRechargeUser together with a point total. The
 * constructor starts getData without awaiting it, so the request runs under the loading overlay
 * while the window opens. The reply is applied on the UI thread: the point total goes to tbPoint
 * and the page items to listView. gdNoData is shown whenever the response, its result or the list
 * is missing, or the request failed.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;

namespace WpfAppTest.study
{
    public partial class RechargeUserWindow : Window
    {
        public RechargeUserWindow()
        {
            InitializeComponent();
            getData();
        }

        private async void getData()
        {
            // Fixed paging: only page 1 with 20 entries is requested, and no later pages are
            // fetched.
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "pageIndex", "1" },
                { "pageSize", "20" }
            };
            await BaseLoadingWindow.ShowAsync(async () =>
            {
                BaseResponse<RechargeUserBean> data1 = await HttpUtils.BaseGetAsync<RechargeUserBean>(HttpUrl.GetRechargeUser, parameters);

                // UI controls are touched only on the dispatcher thread, so all result handling
                // runs here.
                await Dispatcher.InvokeAsync((System.Action)delegate
                {
                    if (data1 != null)
                    {
                        if (data1.IsSucceed)
                        {
                            if (data1.Result != null)
                            {
                                var point = data1.Result.Point.ToString();
                                var num = data1.Result.Num.ToString();
                                tbPoint.Text = point;
                                // Both PageList and its Items must be non-null. A non-null but
                                // empty list still binds and hides gdNoData.
                                if (data1.Result.PageList != null && data1.Result.PageList.Items != null)
                                {
                                    listView.ItemsSource = data1.Result.PageList.Items;
                                    gdNoData.Visibility = Visibility.Collapsed;
                                }
                                else
                                {
                                    gdNoData.Visibility = Visibility.Visible;
                                }
                            }
                            else
                            {
                                // A successful reply with no payload shows the empty state without
                                // any toast.
                                gdNoData.Visibility = Visibility.Visible;
                            }
                        }
                        else
                        {
                            OftenUtils.ShowToast(data1.Message);
                            gdNoData.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        // A null response means the request produced nothing, so a generic retry
                        // message is shown.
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
