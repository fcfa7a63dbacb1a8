/*
 * Drives the VIP purchase panel: it fetches the goods from the server, shows each good as a
 * selectable card, offers two payment options, and places an order that opens a payment window.
 * The constructor selects payment option 1 and starts the async fetch. Once goods arrive,
 * SetMemberView builds the cards and stores the selected good's id in goodsId, which the buy
 * button needs. Clicked cards call SetMemberView back, so selection changes pass through that one
 * method.
 */
using FentaLia.WindowXaml;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QualaRio.Network;
using QualaRio.NetBean;
using QualaRio.Utils;
using QualaRio.WindowXaml;
using WpfAppTest.Model;
using WpfAppTest.MineWindow;

namespace QualaRio.Control.Function
{
    /// <summary>
    /// MemberVipControl.xaml 的交互逻辑
    /// </summary>
    public partial class MemberVipControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Goods from the last fetch that returned any, in server order; each card's index in UfGd
        /// matches its index here.
        /// </summary>
        private List<MemberBean.Good> memberBeans = new();
        /// <summary>
        /// A value of 1 selects the BrWechat option, and any other value selects BrAli; it is
        /// passed to PayWindow along with the order result.
        /// </summary>
        private int buyType = 1;
        /// <summary>
        /// Id of the selected good; while it is empty, ToggleButton_Click refuses to place an
        /// order.
        /// </summary>
        private string goodsId = "";

        public MemberVipControl()
        {
            InitializeComponent();
            InitBuyType(buyType);
            InitData();
        }

        private void InitBuyType(int type)
        {
            buyType = type;
            switch (type)
            {
                case 1:
                    SetBrBg(true, BrWechat, TbWechat1, TbWechat2, IgWechat);
                    SetBrBg(false, BrAli, TbAli1, TbAli2, IgAli);
                    break;
                default:
                    SetBrBg(false, BrWechat, TbWechat1, TbWechat2, IgWechat);
                    SetBrBg(true, BrAli, TbAli1, TbAli2, IgAli);
                    break;
            }
        }

        /// <summary>
        /// Applies the selected or unselected style to one payment option. Selected shows its image
        /// and removes the border. Unselected draws a 1px border and hides the image with Hidden
        /// rather than Collapsed, so the layout keeps its space.
        /// </summary>
        private void SetBrBg(bool isSelect, Border border, TextBlock textBlock1, TextBlock textBlock2, System.Windows.Controls.Image image)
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

        private async void InitData()
        {
            LoadingOverlay.Show(LoadingGrid, "获取中...", 40);
            try
            {
                var goodType = new { classifyId = "2" };
                // Requests the goods for classifyId 2; the overlay is hidden both on the normal
                // path and in the ApiException catch.
                MemberBean result = await NetworkManager.GetAsync<MemberBean>("api/Good/GetGoodDetailInfo", goodType);
                LoadingOverlay.Hide();
                if (result != null)
                {
                    var bean = result;
                    TbMemberName.Text = bean.Title;
                    TbMemberDesc.Text = bean.Description;
                    // A null or empty list leaves the previous goods and cards as they were.
                    if (bean.Goods != null && bean.Goods.Count > 0)
                    {
                        memberBeans.Clear();
                        memberBeans.AddRange(bean.Goods);
                        // Starts with index 1, the second good, selected. With three goods that
                        // card is highlighted; with only one good no card matches, goodsId is not
                        // set, and ordering is refused.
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
        /// Rebuilds every card from memberBeans, marking only index pos as selected and storing its
        /// id. A pos outside 0..Count-1 selects nothing and leaves goodsId at its previous value.
        /// </summary>
        public void SetMemberView(int pos)
        {
            UfGd.Children.Clear();
            for (int i = 0; i < memberBeans.Count; i++)
            {
                GoodsControl child;
                if (i == pos)
                {
                    child = new GoodsControl(memberBeans[i].GoodName, memberBeans[i].Price.ToString(), "每日" + memberBeans[i].Point.ToString() + "点", true, i, this);
                    goodsId = memberBeans[i].Id;
                }
                else
                {
                    child = new GoodsControl(memberBeans[i].GoodName, memberBeans[i].Price.ToString(), "每日" + memberBeans[i].Point.ToString() + "点", false, i, this);
                }
                UfGd.Children.Add(child);
            }
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PostageWindow postageWindow = new();
            postageWindow.ShowDialog();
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
            if (string.IsNullOrEmpty(goodsId))
            {
                OftenUtlis.ShowTips("获取商品信息失败，下单失败");
                return;
            }
            PostOrder();
        }

        private async void PostOrder()
        {
            var orderData = new
            {
                goodNo = goodsId,         // 商品编号
                goodNum = 1,              // 商品数量
                userId = "1976914826051588097" // 用户ID
            };
            LoadingOverlay.Show(LoadingGrid, "获取中...", 40);
            try
            {
                // A non-empty string from AddNewOrder is passed unchanged to PayWindow with the
                // current buyType; a null or empty result shows a tip instead.
                string result = await NetworkManager.PostAsync<string>("api/Order/AddNewOrder", orderData);
                LoadingOverlay.Hide();
                if (!string.IsNullOrEmpty(result))
                {
                    PayWindow payWindow = new(result, buyType);
                    payWindow.ShowDialog();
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

        private void Label_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CustomerWindow.ShowWindow();
        }
    }
}
