/*
 * Shows the purchasable goods fetched from the server as selectable tiles, tracks the chosen
 * payment method and good, and places an order. InitData requests the goods list and renders it
 * through SetMemberView, which records the selected tile's Id in goodsId. The two payment borders
 * set buyType through InitBuyType. ToggleButton_Click refuses to order until goodsId is set, and
 * PostOrder passes the returned order string and buyType to PayWindow.
 */
using FentaLia.WindowXaml;
using QualaRio.Control;
using QualaRio.Control.Function;
using QualaRio.Model;
using QualaRio.Network;
using QualaRio.NetBean;
using QualaRio.Utils;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WpfAppTest.Model;
using WpfAppTest.MineWindow;

namespace FentaLia.Control.Member
{
    public partial class MemberDiamondControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Goods from the last successful fetch; it is replaced only when a response carries a
        /// non-empty Goods list, so an empty list keeps the previous contents.
        /// </summary>
        private List<MemberBean.Good> memberBeans = new List<MemberBean.Good>();

        /// <summary>
        /// Payment choice: 1 styles the WeChat border as selected and any other value styles the
        /// Ali border; it is handed unchanged to PayWindow.
        /// </summary>
        private int buyType = 1;


        public MemberDiamondControl()
        {
            InitializeComponent();

            InitBuyType(buyType);
            // InitData is async void, so the constructor returns at its first await while the
            // request is still running.
            InitData();
        }


        /// <summary>
        /// Stores the type, then styles both borders in opposite states so exactly one of them
        /// looks selected.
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
        /// Selected gives a tinted background with no border, green text and a visible image;
        /// unselected gives a light background, a 1px grey border, dark text and a Hidden image,
        /// which keeps its layout space.
        /// </summary>
        private void SetBrBg(bool isSelect, Border border, System.Windows.Controls.TextBlock textBlock1, System.Windows.Controls.TextBlock textBlock2, System.Windows.Controls.Image image)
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
        /// 获取套餐列表
        /// </summary>
        private async void InitData()
        {
            LoadingOverlay.Show(LoadingGrid, "获取中...");

            try
            {
                MemberBean? memberBean = await NetworkManager.GetAsync<MemberBean>("api/Good/GetGoodDetailInfo", new { Type = "3" });
                LoadingOverlay.Hide();

                // A null response only shows a tip; with a non-null response, the title and
                // description are set even when Goods is empty.
                if (memberBean != null)
                {
                    var data = (MemberBean)memberBean;
                    if (data.Goods != null && data.Goods.Count > 0)
                    {
                        memberBeans.Clear();
                        memberBeans.AddRange(data.Goods);

                        // Preselects index 1, the second good; with a single good no tile matches,
                        // so goodsId is not set.
                        SetMemberView(1);
                    }

                    TbMemberName.Text = data.Title;
                    TbMemberDesc.Text = data.Description;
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
        /// Rebuilds every tile on each call; only the tile at pos is marked selected, and its Id
        /// becomes goodsId. For 3 goods and pos 2, tiles 0 and 1 are unselected and goodsId =
        /// memberBeans[2].Id. A pos outside the range leaves goodsId untouched. Each tile receives
        /// its index and this control, and the label for Point 5 reads "每日5点".
        /// </summary>
        public void SetMemberView(int pos)
        {
            UfGd.Children.Clear();
            for (int p = 0; p < memberBeans.Count; p++)
            {
                GoodsControl goodsControl;
                if (p == pos)
                {
                    goodsControl = new GoodsControl(memberBeans[p].GoodName, memberBeans[p].Price.ToString(), "每日" + memberBeans[p].Point.ToString() + "点", true, p, this);
                    goodsId = memberBeans[p].Id;
                }
                else
                {
                    goodsControl = new GoodsControl(memberBeans[p].GoodName, memberBeans[p].Price.ToString(), "每日" + memberBeans[p].Point.ToString() + "点", false, p, this);
                }

                UfGd.Children.Add(goodsControl);
            }
        }


        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //协议
            PostageWindow postageWindow = new PostageWindow();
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

        /// <summary>
        /// Set only by SetMemberView; it stays null until some tile is selected.
        /// </summary>
        private string goodsId;

        private void ToggleButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(goodsId))
            {
                OftenUtlis.ShowTips("获取商品信息失败，下单失败");
                return;
            }

            //下单
            PostOrder();
        }

        private async void PostOrder()
        {
            // Always orders a quantity of 1 of the selected good.
            object addNewOrderParam = new { GoodId = goodsId, Num = 1 };

            LoadingOverlay.Show(LoadingGrid, "获取中...");

            try
            {
                var order = await NetworkManager.PostAsync<string>("api/Order/AddNewOrder", addNewOrderParam);
                LoadingOverlay.Hide();

                // An empty or null order string counts as a failure, and no payment window opens.
                if (!string.IsNullOrEmpty(order))
                {
                    QualaRio.WindowXaml.PayWindow payWindow = new QualaRio.WindowXaml.PayWindow(order, buyType);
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
    }
}
