/*
 * Shows a membership purchase screen. It loads the goods for one app id from the server, shows
 * them as a grid of GoodsControl cards with one highlighted, lets the user pick a payment card,
 * and places an order that opens PayWindow. buyType and goodsId are the state shared between the
 * selection code and PostOrder. goodsId is set only when SetMemberView highlights an index that
 * exists, and ordering is refused while it is empty.
 */
using FentaLia.WindowXaml;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using QualaRio.Control;
using QualaRio.Control.Function;
using QualaRio.Network;
using QualaRio.NetBean;
using QualaRio.Utils;
using QualaRio.WindowXaml;
using static WpfAppTest.Model.MemberBean;
using WpfAppTest.Model;
using WpfAppTest.MineWindow;

namespace FentaLia.Control.Member
{
    /// <summary>
    /// MemberScreenControl.xaml 的交互逻辑
    /// </summary>
    public partial class MemberScreenControl : UserControl
    {
        /// <summary>
        /// Goods from the last successful load. The list is replaced as a whole, and left unchanged
        /// if the response has no goods.
        /// </summary>
        private List<Good> memberBeans = new List<Good>();

        /// <summary>
        /// A value of 1 highlights the BrWechat card; any other value highlights the BrAli card.
        /// The value is passed as is to PayWindow.
        /// </summary>
        private int buyType = 1;

        /// <summary>
        /// Id of the highlighted good. It stays null until SetMemberView highlights an existing
        /// index.
        /// </summary>
        private string goodsId;

        public MemberScreenControl()
        {
            InitializeComponent();
            InitBuyType(buyType);
            InitData();
        }


        /// <summary>
        /// Stores the payment type and repaints both cards so that exactly one is highlighted.
        /// </summary>
        private void InitBuyType(int type)
        {
            buyType = type;
            if (type == 1)
            {
                SetBrBg(true, BrWechat, TbWechat1, TbWechat2, IgWechat);
                SetBrBg(false, BrAli, TbAli1, TbAli2, IgAli);
            }
            else
            {
                SetBrBg(false, BrWechat, TbWechat1, TbWechat2, IgWechat);
                SetBrBg(true, BrAli, TbAli1, TbAli2, IgAli);
            }
        }

        /// <summary>
        /// Same selected and unselected styling as the option cards elsewhere, with the check image
        /// hidden rather than collapsed.
        /// </summary>
        private void SetBrBg(bool isSelect, Border border, TextBlock textBlock1, TextBlock textBlock2, Image image)
        {
            if (isSelect)
            {
                border.Background = OftenUtlis.ColorToBrush("#E6F3ED");
                border.BorderBrush = null;
                border.BorderThickness = new Thickness(0);
                textBlock1.Foreground = OftenUtlis.ColorToBrush("#63B893");
                textBlock2.Foreground = OftenUtlis.ColorToBrush("#63B893");
                image.Visibility = Visibility.Visible;
            }
            else
            {
                border.Background = OftenUtlis.ColorToBrush("#FFFAFAFA");
                border.BorderBrush = OftenUtlis.ColorToBrush("#4D000000");
                border.BorderThickness = new Thickness(1);
                textBlock1.Foreground = OftenUtlis.ColorToBrush("#E6000000");
                textBlock2.Foreground = OftenUtlis.ColorToBrush("#E6000000");
                image.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 初始化会员数据
        /// </summary>
        private async void InitData()
        {
            // Shows a loading overlay over LoadingGrid while the request runs; it is hidden on
            // success and on ApiException.
            LoadingOverlay.Show(LoadingGrid, "获取中...", 40);
            try
            {
                // Requests the goods for appId "4"; the response maps directly to MemberBean.
                var response = await NetworkManager.GetAsync<MemberBean>("api/Good/GetGoodDetailInfo", new { appId = "4" });
                LoadingOverlay.Hide();
                if (response != null)
                {
                    var memberBean = response;
                    TbMemberName.Text = memberBean.Title;
                    TbMemberDesc.Text = memberBean.Description;
                    if (memberBean.Goods != null && memberBean.Goods.Count > 0)
                    {
                        memberBeans.Clear();
                        memberBeans.AddRange(memberBean.Goods);
                        // Highlights index 1, the second good. With only one good, no card is
                        // highlighted and goodsId stays unset, so ordering is refused.
                        SetMemberView(1);
                    }
                }
                else
                {
                    OftenUtlis.ShowTips("网络请求失败，请稍后重试");
                }
            }
            catch (ApiException ex)
            {
                LoadingOverlay.Hide();
                OftenUtlis.ShowTips(ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the grid from memberBeans. Each card gets the name, price, a per-day points
        /// label, whether it is highlighted, its index and this control. The highlighted card also
        /// sets goodsId. A pos outside the list highlights nothing and leaves goodsId unchanged.
        /// </summary>
        public void SetMemberView(int pos)
        {
            UfGd.Children.Clear();
            for (int i = 0; i < memberBeans.Count; i++)
            {
                GoodsControl goodsControl;
                if (i == pos)
                {
                    goodsControl = new GoodsControl(memberBeans[i].GoodName, memberBeans[i].Price.ToString(), "每日" + memberBeans[i].Point.ToString() + "点", true, i, this);
                    goodsId = memberBeans[i].Id;
                }
                else
                {
                    goodsControl = new GoodsControl(memberBeans[i].GoodName, memberBeans[i].Price.ToString(), "每日" + memberBeans[i].Point.ToString() + "点", false, i, this);
                }
                UfGd.Children.Add(goodsControl);
            }
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            new PostageWindow().ShowDialog();
        }

        private void BrWechat_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitBuyType(1);
        }

        private void BrAli_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitBuyType(2);
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            // Guards PostOrder, which would otherwise send an order without a good id.
            if (string.IsNullOrEmpty(goodsId))
            {
                OftenUtlis.ShowTips("获取商品信息失败，下单失败");
                return;
            }
            PostOrder();
        }

        /// <summary>
        /// Posts an order for one unit of the highlighted good. A non-empty string response is
        /// passed with buyType to a modal PayWindow; an empty one shows a failure tip.
        /// </summary>
        private async void PostOrder()
        {
            var body = new
            {
                goodsId = goodsId,
                count = 1
            };
            LoadingOverlay.Show(LoadingGrid, "获取中...", 40);
            try
            {
                var response = await NetworkManager.PostAsync<string>("api/Order/AddNewOrder", body);
                LoadingOverlay.Hide();
                if (!string.IsNullOrEmpty(response))
                {
                    new PayWindow(response, buyType).ShowDialog();
                }
                else
                {
                    OftenUtlis.ShowTips("获取支付失败");
                }
            }
            catch (ApiException ex)
            {
                LoadingOverlay.Hide();
                OftenUtlis.ShowTips(ex.Message);
            }
        }
    }
}
