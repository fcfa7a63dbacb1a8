/*
 * Runs a purchase panel with a VIP tab and a point-package tab, a grid of goods, two payment
 * options and a buy button. InitView styles the chosen tab and then calls InitData, which requests
 * the goods list for that tab and passes it to InitGoods. InitGoods rebuilds the UfGd grid with
 * MemberItemControl cards and listens for their clicks. buyId and the TbPrice text follow the
 * selected card, and buyType follows the chosen payment option. The buy button checks buyId and
 * calls PostOrder, which creates an order and opens a modal PayWindow with buyType.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using QualaRio.Control;
using QualaRio.NetBean;
using QualaRio.Network;
using QualaRio.Utils;
using WpfAppTest.Model;

namespace FentaLia.Control.Member
{
    /// <summary>
    /// MemberMControl.xaml 的交互逻辑
    /// </summary>
    public partial class MemberMControl : UserControl
    {
        /// <summary>
        /// Payment option, 1 for the BrWechat box and any other value (2 from the clicks) for the
        /// BrAli box; it starts as 1 and is passed to PayWindow.
        /// </summary>
        private int buyType = 1;
        /// <summary>
        /// Id of the selected good; it stays null until a loaded good is marked Selected or a card
        /// is clicked.
        /// </summary>
        private string buyId;

        public MemberMControl(bool isVip,bool isTran = false)
        {
            this.InitializeComponent();
            // Highlights the default payment option before the tab content is loaded.
            InitPayView(buyType);
            if (isTran)
            {
                // The alpha byte 00 makes the top area fully transparent.
                this.BrTop.Background = OftenUtlis.ColorToBrush("#00FFFFFF");
            }
           
            InitView(isVip);
        }
        /// <summary>
        /// Also runs again on each tab click, so a tab switch restyles the panel and reloads its
        /// goods.
        /// </summary>
        private void InitView(bool isVip)
        {
            if (isVip) {
                this.TbDesc.Text = "云存储、屏幕翻译、双语同传、邀请旁听、AI面试等";
                this.BrVip.Background = OftenUtlis.ColorToBrush("#F3950D");
                this.TbVip.Foreground = OftenUtlis.ColorToBrush("#FFFFFF");
                this.BrPoint.Background = OftenUtlis.ColorToBrush("#f2f3f5");
                this.TbPoint.Foreground = OftenUtlis.ColorToBrush("#69788f");
                this.BrTips.Background = OftenUtlis.ColorToBrush("#FDFBF7");
                this.BrTips.BorderBrush = OftenUtlis.ColorToBrush("#F3950D");
                this.TbTips.Foreground = OftenUtlis.ColorToBrush("#F3950D");
                this.TbTips.Text = "小贴士：会员赠送的点数可用于更多高阶翻译功能";
                this.BrBuy.Background = OftenUtlis.ColorToBrush("#F3950D");
                this.TbGjDesc.Visibility = Visibility.Visible;
                this.TbTotal.Visibility = Visibility.Hidden;
                this.IgDesc.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_cloud.png");
                this.TbCDesc.Text = "云端同步";
                this.TbCDescTips.Text = "Mac、Windows、los、安卓、平板多端同步";
            }
            else
            {
                this.TbDesc.Text = "屏幕翻译、双语同传、邀请旁听、AI面试等";
                this.BrVip.Background = OftenUtlis.ColorToBrush("#f2f3f5");
                this.TbVip.Foreground = OftenUtlis.ColorToBrush("#69788f");
                this.BrPoint.Background = OftenUtlis.ColorToBrush("#4a708a");
                this.TbPoint.Foreground = OftenUtlis.ColorToBrush("#FFFFFF");
                this.BrTips.Background = OftenUtlis.ColorToBrush("#F3F6F8");
                this.BrTips.BorderBrush = OftenUtlis.ColorToBrush("#4A708A");
                this.TbTips.Foreground = OftenUtlis.ColorToBrush("#4A708A");
                this.TbTips.Text = "小贴士：通用点数包无时间限制，支持全部功能";
                this.BrBuy.Background = OftenUtlis.ColorToBrush("#4A708A");
                this.TbTotal.Visibility = Visibility.Hidden;
                this.TbGjDesc.Visibility = Visibility.Hidden;
                this.IgDesc.Source = OftenUtlis.GetImageSource( AppDomain.CurrentDomain.BaseDirectory + "/image/icon_recharge_3.png");
                this.TbCDesc.Text = "分享与导出";
                this.TbCDescTips.Text = "历史记录共享、pdf、word、txt等多格式导出";
            }
            InitData(isVip);
        }

        /// <summary>
        /// async void: the caller continues at once, and the overlay is shown until the request
        /// ends.
        /// </summary>
        private async void InitData(bool isVip)
        {
            // 显示加载遮罩
            LoadingOverlay.Show(LoadingGrid, "获取中...",40);
            try
            {
                string type;
                // The request type is "24" for the VIP tab and "1" for the point tab.
                if (isVip)
                {
                    type = "24";
                }
                else
                {
                    type = "1";
                }
                var result = await NetworkManager.GetAsync<MemberBean>("api/Good/GetGoodDetailInfo", new
                {
                    type = type,
                });
                // The overlay is hidden before the result is checked, so it closes on success and
                // on a null result alike.
                LoadingOverlay.Hide();
                if (result != null)
                {
                    var userInfo = result as MemberBean;
                    // For a null or empty Goods list the grid is left as it was, so the cards
                    // already shown remain.
                    if(userInfo.Goods != null && userInfo.Goods.Count > 0)
                    {
                        InitGoods(userInfo.Goods,isVip);
                    };
                }
                else
                {
                    OftenUtlis.ShowTips("网络请求失败，请稍后重试", 0);
                }
            }
            catch (ApiException ex)
            {
                LoadingOverlay.Hide();
                OftenUtlis.ShowTips(ex.Message, 0);
            }
        }

        /// <summary>
        /// Clears the grid first, so a reload replaces the cards instead of adding to them.
        /// </summary>
        private void InitGoods(List<MemberBean.Good> memberBeans,bool isVip)
        {
            this.UfGd.Children.Clear();
            for (int i = 0; i < memberBeans.Count; i++)
            {
                // isN is passed as true, so VIP cards show GoodName and point cards show Alias.
                var item = new MemberItemControl(memberBeans[i],isVip,true);
                // When several goods are marked Selected, the last one sets buyId and the price;
                // when none is, both keep their earlier values.
                if (memberBeans[i].Selected)
                {
                    this.buyId = memberBeans[i].Id;
                    this.TbPrice.Text = "¥"+memberBeans[i].Price;
                }
                item.OnClicked += MemberItemControl_OnClicked;
                this.UfGd.Children.Add(item);
            }
        }

        /// <summary>
        /// Makes the clicked card the only selected one, because each card's IsSelected setter
        /// restyles it, and then copies its id and price into the panel.
        /// </summary>
        private void MemberItemControl_OnClicked(MemberItemControl memberItem)
        {
            // 更新所有子组件的 IsSelected 状态
            foreach (var child in this.UfGd.Children)
            {
                if(child is MemberItemControl)
                {
                    var memberItemControl = child as MemberItemControl;
                    memberItemControl.IsSelected = (memberItemControl == memberItem);
                }
            }
            this.buyId = memberItem.buyId;
            // The "¥" prefix matches the one InitGoods uses, so the price text looks the same
            // whichever path set it.
            this.TbPrice.Text = "¥"+memberItem.price;
        }

        private async void PostOrder()
        {
            // The request carries a fixed payId and refferAgent; the chosen payment option reaches
            // only PayWindow.
            var dic = new
            {
                goodsId = this.buyId,
                payId = 1,
                refferAgent = "1976914826051588116"
            };

            LoadingOverlay.Show(LoadingGrid, "获取中...", 40);
            try
            {
                var orderId = await NetworkManager.PostAsync<string>("api/Order/AddNewOrder", dic);
                LoadingOverlay.Hide();
                // Any null or empty order id counts as failure and shows a tip instead of opening
                // the payment window.
                if (orderId != null && !string.IsNullOrEmpty(orderId))
                {
                    var payWindow = new QualaRio.WindowXaml.PayWindow(orderId,this.buyType);
                    // ShowDialog blocks until the payment window closes.
                    payWindow.ShowDialog();
                }
                else
                {
                    OftenUtlis.ShowTips("获取支付失败", 0);
                }
            }
            catch (ApiException ex)
            {
                LoadingOverlay.Hide();
                OftenUtlis.ShowTips(ex.Message, 0);
            }
        }

        /// <summary>
        /// Stores the option and highlights its box with a coloured background, border and check
        /// image, resetting the other box to the neutral style.
        /// </summary>
        private void InitPayView(int buyType)
        {
            this.buyType = buyType;
            if (buyType == 1)
            {
                this.BrWechat.Background = OftenUtlis.ColorToBrush("#F1FAF4");
                this.BrWechat.BorderBrush = OftenUtlis.ColorToBrush("#00C70D");
                this.IgWechat.Visibility = Visibility.Visible;

                this.BrAli.Background = OftenUtlis.ColorToBrush("#FFFFFFFF");
                this.BrAli.BorderBrush = OftenUtlis.ColorToBrush("#4D000000");
                this.IgAli.Visibility = Visibility.Hidden;
            }
            else
            {
                this.BrWechat.Background = OftenUtlis.ColorToBrush("#FFFFFFFF");
                this.BrWechat.BorderBrush = OftenUtlis.ColorToBrush("#4D000000");
                this.IgWechat.Visibility = Visibility.Hidden;

                this.BrAli.Background = OftenUtlis.ColorToBrush("#F1F6FE");
                this.BrAli.BorderBrush = OftenUtlis.ColorToBrush("#1769FE");
                this.IgAli.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Switching tabs fetches the goods again through InitView and InitData.
        /// </summary>
        private void BrVip_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitView(true);
        }

        private void BrPoint_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitView(false);
        }

        private void BrBuy_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Stops here when no good has been selected yet, for example while the list is still
            // loading or came back empty.
            if (string.IsNullOrEmpty(this.buyId))
            {
                OftenUtlis.ShowTips("获取商品信息失败，下单失败", 0);
                return;
            }
            PostOrder();
        }

        private void BrWechat_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitPayView(1);
        }

        private void BrAli_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitPayView(2);
        }

        /// <summary>
        /// Opens PostageWindow as a modal dialog.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var postageWindow = new WpfAppTest.MineWindow.PostageWindow();
            postageWindow.ShowDialog();
        }
    }
}
