/*
 * Loads the first page of recharge orders when the control is created, binds that page's Items to
 * LvData, and toggles TbNoData for empty or failed results the same way the postage control does.
 * Clicking the label opens the customer window.
 */
using System.Windows;
using System.Windows.Controls;
using QualaRio.Control;
using QualaRio.NetBean;
using QualaRio.Network;
using QualaRio.Utils;
using QualaRio.WindowXaml;

namespace QualaRio.Control.Mine
{
    /// <summary>
    /// RechargeControl.xaml 的交互逻辑
    /// </summary>
    public partial class RechargeControl : UserControl
    {
        public RechargeControl()
        {
            InitializeComponent();
            InitData();
        }

        private async void InitData()
        {
            LoadingOverlay.Show(LoadingGrid, "获取中...", 40);
            try
            {
                // Only page 1 with 30 entries is requested, and both paging values are sent as
                // strings.
                RechargeRecord? postageBeans = await NetworkManager.GetAsync<RechargeRecord>("api/Order/GetPageList", new { PageIndex = "1", PageSize = "30" });
                LoadingOverlay.Hide();
                if (postageBeans != null)
                {
                    // The list is bound from the Items collection inside the paged response, not
                    // from the response object itself.
                    LvData.ItemsSource = postageBeans.Items;
                    if (postageBeans.Items.Count > 0)
                    {
                        TbNoData.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        TbNoData.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    TbNoData.Visibility = Visibility.Visible;
                    OftenUtlis.ShowTips("网络请求失败，请稍后重试", 0, "");
                }
            }
            catch (ApiException ex)
            {
                LoadingOverlay.Hide();
                TbNoData.Visibility = Visibility.Visible;
                OftenUtlis.ShowTips(ex.Message, 0, "");
            }
        }

        /// <summary>
        /// Ignores the sender and the mouse event data.
        /// </summary>
        private void Label_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CustomerWindow.ShowWindow();
        }
    }
}
