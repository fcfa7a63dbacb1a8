/*
 * Shows a purchase panel for one of two kinds of goods, chosen by isVip. The constructor
 * highlights the first payment option and calls InitView, which restyles the two tab borders and
 * texts and then loads goods. InitData requests api/Good/GetGoodDetailInfo for that kind, and
 * InitGoods fills UfGd with one MemberItemControl per good. The fields buyId and buyType carry the
 * current choice between the item click handler, the payment-option handlers and PostOrder.
 * PostOrder creates an order and opens PayWindow with the returned string.
 */
using FentaLia.WindowXaml;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using QualaRio.Control;
using QualaRio.NetBean;
using QualaRio.Network;
using QualaRio.Utils;
using QualaRio.WindowXaml;
using WpfAppTest.Model;
using WpfAppTest.MineWindow;

namespace FentaLia.Control.Member
{
    /// <summary>
    /// MemberNControl.xaml 的交互逻辑
    /// </summary>
    public partial class MemberNControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Id of the good to order. It stays null until InitGoods meets a good flagged Selected or
        /// an item is clicked, and BrBuy_MouseLeftButtonDown checks it before ordering.
        /// </summary>
        private string buyId;

        /// <summary>
        /// Payment option: 1 highlights BrWechat and any other value highlights BrAli. It changes
        /// only through InitPayView and is handed to PayWindow.
        /// </summary>
        private int buyType = 1;
        /// <summary>
        /// isVip picks which kind of goods is shown first; isTran makes BrTop transparent.
        /// </summary>
        public MemberNControl(bool isVip,bool isTran = false)
        {
            InitializeComponent();
            // Must run after InitializeComponent because it touches named XAML elements; with the
            // default buyType of 1 it highlights BrWechat.
            InitPayView(buyType);
            if (isTran)
            {
                // The alpha byte is 00, so the border becomes fully transparent.
                BrTop.Background = OftenUtlis.ColorToBrush("#00FFFFFF");
            }
            InitView(isVip);
        }

        /// <summary>
        /// Called by the constructor and by both tab handlers. Each call restyles every element and
        /// then reloads goods, so switching tabs always sends a new request.
        /// </summary>
        private void InitView(bool isVip)
        {
            if (isVip)
            {
                TbDesc.Text = "云存储、屏幕翻译、双语同传、邀请旁听、AI面试等";
                BrVip.Background = OftenUtlis.ColorToBrush("#F3950D");
                TbVip.Foreground = OftenUtlis.ColorToBrush("#FFFFFF");
                BrPoint.Background = OftenUtlis.ColorToBrush("#f2f3f5");
                TbPoint.Foreground = OftenUtlis.ColorToBrush("#69788f");
                BrTips.Background = OftenUtlis.ColorToBrush("#FDFBF7");
                BrTips.BorderBrush = OftenUtlis.ColorToBrush("#F3950D");
                TbTips.Foreground = OftenUtlis.ColorToBrush("#F3950D");
                TbTips.Text = "小贴士：会员赠送的点数可用于更多高阶翻译功能";
                BrBuy.Background = OftenUtlis.ColorToBrush("#F3950D");
                TbGjDesc.Visibility = Visibility.Visible;
                // TbTotal is hidden in both branches, so this control never shows it.
                TbTotal.Visibility = Visibility.Hidden;
                IgDesc.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_cloud.png");
                TbCDesc.Text = "云端同步";
                TbCDescTips.Text = "Mac、Windows、los、安卓、平板多端同步";
            }
            else
            {
                TbDesc.Text = "屏幕翻译、双语同传、邀请旁听、AI面试等";
                BrVip.Background = OftenUtlis.ColorToBrush("#f2f3f5");
                TbVip.Foreground = OftenUtlis.ColorToBrush("#69788f");
                BrPoint.Background = OftenUtlis.ColorToBrush("#4a708a");
                TbPoint.Foreground = OftenUtlis.ColorToBrush("#FFFFFF");
                BrTips.Background = OftenUtlis.ColorToBrush("#F3F6F8");
                BrTips.BorderBrush = OftenUtlis.ColorToBrush("#4A708A");
                TbTips.Foreground = OftenUtlis.ColorToBrush("#4A708A");
                TbTips.Text = "小贴士：通用点数包无时间限制，支持全部功能";
                BrBuy.Background = OftenUtlis.ColorToBrush("#4A708A");
                TbTotal.Visibility = Visibility.Hidden;
                TbGjDesc.Visibility = Visibility.Hidden;
                IgDesc.Source = OftenUtlis.GetImageSource(AppDomain.CurrentDomain.BaseDirectory + "/image/icon_recharge_3.png");
                TbCDesc.Text = "分享与导出";
                TbCDescTips.Text = "历史记录共享、pdf、word、txt等多格式导出";
            }
            // Runs after the styling, so the tab already looks switched while the request is
            // pending.
            InitData(isVip);
        }

        /// <summary>
        /// The VIP tab queries Type "20" and the other tab "1". Only ApiException is caught; in
        /// that case the overlay is hidden and the message is shown as a tip.
        /// </summary>
        private async void InitData(bool isVip)
        {
            LoadingOverlay.Show(LoadingGrid, "获取中...");
            try
            {
                string type;
                if (isVip)
                {
                    type = "20";
                }
                else
                {
                    type = "1";
                }

                dynamic api = new
                {
                    Type = type
                };


                var response = await NetworkManager.GetAsync<MemberBean>("api/Good/GetGoodDetailInfo", api);
                // The overlay is hidden before the result is checked, so it also closes when the
                // response is null.
                LoadingOverlay.Hide();
                //处理服务器返回的数据
                if (response != null)
                {
                    var data = response;
                    // A missing or empty Goods list leaves UfGd and buyId unchanged and shows no
                    // message.
                    if (data.Goods != null && data.Goods.Count > 0)
                    {
                        InitGoods(data.Goods, isVip);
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
        /// Rebuilds the grid of items, passing true as the third argument. If several goods are
        /// flagged Selected, the last one sets buyId and TbPrice; if none is, buyId keeps its
        /// earlier value.
        /// </summary>
        private void InitGoods(List<MemberBean.Good> memberBeans, bool isVip)
        {
            UfGd.Children.Clear();
            for (int i = 0; i < memberBeans.Count; i++)
            {
                MemberItemControl memerItemControl = new MemberItemControl(memberBeans[i], isVip, true);
                if (memberBeans[i].Selected)
                {
                    buyId = memberBeans[i].Id;
                    // For example, a Price of 98 shows "¥98".
                    TbPrice.Text = "¥" + memberBeans[i].Price.ToString();
                }
                memerItemControl.OnClicked += MemberItemControl_OnClicked;
                UfGd.Children.Add(memerItemControl);
            }
        }

        /// <summary>
        /// Keeps a single item selected: each MemberItemControl in UfGd gets IsSelected true only
        /// if it is the clicked one, and other children fail the cast and are skipped.
        /// </summary>
        private void MemberItemControl_OnClicked(MemberItemControl memberItem)
        {
            foreach (var child in UfGd.Children)
            {
                var item = child as MemberItemControl;
                if (item != null)
                {
                    item.IsSelected = (item == memberItem);
                }
            }
            buyId = memberItem.buyId;
            TbPrice.Text = "¥" + memberItem.price;
        }

        /// <summary>
        /// Sends buyId with constant PayWay and ChannelId values; BrBuy_MouseLeftButtonDown has
        /// already rejected an empty buyId.
        /// </summary>
        private async void PostOrder()
        {
            dynamic api = new
            {
                GoodId = buyId,
                PayWay = 1,
                ChannelId = "1976914826051588101"
            };
            LoadingOverlay.Show(LoadingGrid, "获取中...");
            try
            {
                var response = await NetworkManager.PostAsync<string>("api/Order/AddNewOrder", api);
                LoadingOverlay.Hide();
                //处理服务器返回的数据
                if (!string.IsNullOrEmpty(response))
                {
                    // ShowDialog blocks this handler until PayWindow closes; the current buyType
                    // goes along with the response.
                    PayWindow payWindow = new PayWindow(response, buyType);
                    payWindow.ShowDialog();
                }
                else
                {
                    // Reached when the server returns a null or empty string.
                    OftenUtlis.ShowTips("获取支付失败");
                }
            }
            catch (ApiException ex)
            {
                LoadingOverlay.Hide();
                OftenUtlis.ShowTips(ex.Message);
            }
        }

        private void InitPayView(int buyType)
        {
            // The parameter shadows the field, so this. is needed to store it.
            this.buyType = buyType;
            // Exactly one border is highlighted and only its check image is visible; any value
            // other than 1 selects BrAli.
            if (buyType == 1)
            {
                BrWechat.Background = OftenUtlis.ColorToBrush("#F1FAF4");
                BrWechat.BorderBrush = OftenUtlis.ColorToBrush("#00C70D");
                IgWechat.Visibility = Visibility.Visible;

                BrAli.Background = OftenUtlis.ColorToBrush("#FFFFFFFF");
                BrAli.BorderBrush = OftenUtlis.ColorToBrush("#4D000000");
                IgAli.Visibility = Visibility.Collapsed;
            }
            else
            {
                BrWechat.Background = OftenUtlis.ColorToBrush("#FFFFFFFF");
                BrWechat.BorderBrush = OftenUtlis.ColorToBrush("#4D000000");
                IgWechat.Visibility = Visibility.Collapsed;

                BrAli.Background = OftenUtlis.ColorToBrush("#F1F6FE");
                BrAli.BorderBrush = OftenUtlis.ColorToBrush("#1769FE");
                IgAli.Visibility = Visibility.Visible;
            }
        }

        private void BrVip_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitView(true);
        }

        private void BrPoint_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitView(false);
        }

        private void BrBuy_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Blocks ordering when no good has been loaded or picked yet.
            if (string.IsNullOrEmpty(buyId))
            {
                OftenUtlis.ShowTips("获取商品信息失败，下单失败");
                return;
            }
            PostOrder();
        }

        private void BrWechat_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitPayView(1);
        }

        private void BrAli_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitPayView(2);
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens PostageWindow modally; it does not depend on the current selection.
            PostageWindow postageWindow = new PostageWindow();
            postageWindow.ShowDialog();
        }
    }
}
