/*
 * Lets the user pick one good from a list fetched from the server, choose between two payment
 * options, and place an order. The constructor highlights payment option 1 and starts the async
 * fetch. The fetched goods fill memberBeans, and SetMemberView rebuilds one PointControl card per
 * good, storing the selected good's Id in goodsId. Each card calls back into SetMemberView when
 * clicked, so the selection is redrawn from scratch each time. ToggleButton_Click then posts an
 * order with goodsId and opens PayWindow with the returned string and the current buyType.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FentaLia.WindowXaml;
using QualaRio.Network;
using QualaRio.NetBean;
using QualaRio.Utils;
using QualaRio.WindowXaml;
using Application = System.Windows.Application;
using WpfAppTest.Model;
using WpfAppTest.MineWindow;

namespace QualaRio.Control.Member
{
    /// <summary>
    /// MemberPointControl.xaml 的交互逻辑
    /// </summary>
    public partial class MemberPointControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Holds the goods from the last successful fetch. It is cleared and refilled only when a
        /// response has at least one good, so an empty response keeps the previous contents.
        /// </summary>
        private List<MemberBean.Good> memberBeans = new List<MemberBean.Good>();
        /// <summary>
        /// Set only by SetMemberView, for the selected index. It stays null until some card is
        /// selected, and ToggleButton_Click checks it before ordering.
        /// </summary>
        private string goodsId;
        /// <summary>
        /// A value of 1 highlights the BrWechat group and any other value the BrAli group. It is
        /// passed unchanged to PayWindow.
        /// </summary>
        private int buyType = 1;

        public MemberPointControl()
        {
            InitializeComponent();
            InitBuyType(buyType);
            InitData();
        }

        private void InitBuyType(int type)
        {
            buyType = type;
            if (type == 1)
            {
                SetBrBg(true,BrWechat, TbWechat1, TbWechat2, IgWechat);
                SetBrBg(false, BrAli, TbAli1, TbAli2, IgAli);
            }
            else
            {
                SetBrBg(false,BrWechat, TbWechat1, TbWechat2, IgWechat);
                SetBrBg(true, BrAli, TbAli1, TbAli2, IgAli);
            }
        }

        /// <summary>
        /// Restyles one payment option. Selected gets a filled background with no border, colored
        /// text and a visible image; unselected gets a light background, a 1-pixel border, dark
        /// text and a collapsed image.
        /// </summary>
        private void SetBrBg(bool isSelect, System.Windows.Controls.Border border, TextBlock textBlock1,
            TextBlock textBlock2, Image image)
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
                image.Visibility = Visibility.Collapsed;
            }
        }

        private async void InitData()
        {
            LoadingOverlay.Show(LoadingGrid, "获取中...");
            try
            {
                var asyncBean =
                    await NetworkManager.GetAsync<MemberBean>("api/Good/GetGoodDetailInfo", new { type = "1" });
                // The overlay is hidden before the result is checked, so it is removed on every
                // normal path; the catch hides it when an ApiException is thrown.
                LoadingOverlay.Hide();
                if (asyncBean != null)
                {
                    // A non-null response with no goods shows no message and leaves the grid as it
                    // was.
                    if (asyncBean.Goods != null && asyncBean.Goods.Count > 0)
                    {
                        memberBeans.Clear();
                        memberBeans.AddRange(asyncBean.Goods);
                        // Index 1 is the second good. With a single good no card matches this
                        // index, so goodsId stays null and ordering shows the failure tip.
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
        /// Called on load and by each PointControl with its own index. Only the card at pos is
        /// drawn as selected and supplies goodsId. For example, with three goods and pos 2, cards 0
        /// and 1 are plain and card 2 is highlighted.
        /// </summary>
        public void SetMemberView(int pos)
        {
            UfGd.Children.Clear();
            for (var i = 0; i < memberBeans.Count; i++)
            {
                PointControl pointControl;
                if (i == pos)
                {
                    pointControl = new PointControl(memberBeans[i].GoodName,
                        memberBeans[i].Price + "元", true, i, this);
                    goodsId = memberBeans[i].Id;
                }
                else
                {
                    pointControl = new PointControl(memberBeans[i].GoodName,
                        memberBeans[i].Price + "元", false, i, this);
                }

                UfGd.Children.Add(pointControl);
            }
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PostageWindow postWindow = new PostageWindow();
            postWindow.ShowDialog();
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
            // Blocks ordering until a good has been selected, for instance when the fetch failed
            // or returned fewer than two goods.
            if (string.IsNullOrEmpty(goodsId))
            {
                OftenUtlis.ShowTips("获取商品信息失败，下单失败");
                return;
            }

            PostOrder();
        }

        private async void PostOrder()
        {
            var postData = new
            {
                GoodsId = goodsId,
                State = 1,
                UseId = "1976914826051588097"
            };
            LoadingOverlay.Show(LoadingGrid, "获取中...");
            try
            {
                var asyncBean =
                    await NetworkManager.PostAsync<string>("api/Order/AddNewOrder", postData);
                LoadingOverlay.Hide();
                // A non-empty string from AddNewOrder goes to PayWindow together with buyType, and
                // ShowDialog blocks until that window closes.
                if (!string.IsNullOrEmpty(asyncBean))
                {
                    PayWindow payWindow = new PayWindow(asyncBean, buyType);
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

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MoreMemberWindow moreMemberWindow = new MoreMemberWindow();
            moreMemberWindow.ShowDialog();
        }
    }
}
