/*
 * Loads the postage list when the control is created, binds it to LvData, and shows TbNoData when
 * the list is empty or no data comes back. The overlay on LoadingGrid covers the request and is
 * hidden on both the result path and the ApiException path.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using QualaRio.Control;
using QualaRio.NetBean;
using QualaRio.Network;
using QualaRio.Utils;
using WpfAppTest.Model;

namespace QualaRio.Control.Mine
{
    /// <summary>
    /// PostageControl.xaml 的交互逻辑
    /// </summary>
    public partial class PostageControl : UserControl
    {
        public PostageControl()
        {
            InitializeComponent();
            // InitData must follow InitializeComponent because it uses LoadingGrid, LvData and
            // TbNoData; being async void, it returns at its first await, so construction ends
            // before the data arrives.
            InitData();
        }

        private async void InitData()
        {
            LoadingOverlay.Show(LoadingGrid, "获取中...", 40);
            try
            {
                List<PostageBean>? postageBeans = await NetworkManager.GetAsync<List<PostageBean>>("api/TariffDetail/GetList", null);
                LoadingOverlay.Hide();
                if (postageBeans != null)
                {
                    LvData.ItemsSource = postageBeans;
                    if (postageBeans.Count > 0)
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
                    // A null result counts as a failed request: nothing is bound and a generic
                    // retry tip is shown.
                    TbNoData.Visibility = Visibility.Visible;
                    OftenUtlis.ShowTips("网络请求失败，请稍后重试", 0, "");
                }
            }
            catch (ApiException ex)
            {
                // Only ApiException is handled; hiding the overlay here keeps it from staying over
                // the control after a failed call.
                LoadingOverlay.Hide();
                TbNoData.Visibility = Visibility.Visible;
                OftenUtlis.ShowTips(ex.Message, 0, "");
            }
        }
    }
}
