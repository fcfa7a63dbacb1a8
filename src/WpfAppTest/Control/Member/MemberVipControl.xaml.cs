/*
 * Shows a membership purchase panel with two tiers. Choosing a tier restyles the card and fetches
 * that tier's goods, which are drawn as selectable product cards. A separate pair of options
 * records the payment type. SetView calls GetData, whose response fills memberBeans and calls
 * SetData, and SetData stores the Id of the highlighted card in goodsId. When the buy button is
 * clicked, getOrderNo posts that goodsId and, depending on the reply, opens a payment code window,
 * a tips window or a toast, passing the stored buyType to either window.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.dialog;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;

namespace WpfAppTest.Control.Member
{
    /// <summary>
    /// MemberVipControl.xaml 的交互逻辑
    /// </summary>
    public partial class MemberVipControl : UserControl
    {
        /// <summary>
        /// Order matters here: SetView(1) starts the first tier's request before SetBuyType paints
        /// the default payment option. Because GetData is async void, the constructor returns
        /// without waiting for the goods to load.
        /// </summary>
        public MemberVipControl()
        {
            InitializeComponent();
            SetView(1);
            SetBuyType(buyType);
        }

        /// <summary>
        /// Goods of the tier loaded last. The list is replaced wholesale on each successful,
        /// non-empty response, and SetData reads it by position.
        /// </summary>
        private List<MemberBean.Good> memberBeans = new List<MemberBean.Good>();

        /// <summary>
        /// Fire-and-forget loader: typeId is sent as a query parameter and the request runs inside
        /// BaseLoadingWindow.ShowAsync. All control updates go through Dispatcher.InvokeAsync, so
        /// they run on the control's UI thread. A null or failed result ends in a toast. A success
        /// whose Goods is null or empty still updates the title and description, but leaves
        /// memberBeans and the cards unchanged.
        /// </summary>
        private async void GetData(string typeId)
        {
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                 { "typeId",typeId}
            };
            await BaseLoadingWindow.ShowAsync(async () =>
            {
                var response = HttpUtils.BaseGetAsync<MemberBean>(HttpUrl.GetMemberInfo, param, true, 30);
                var result = await response;
                await this.Dispatcher.InvokeAsync(() =>
                {
                    if (result != null)
                    {
                        if (result.IsSucceed)
                        {
                            if (result.Result != null)
                            {
                                this.tbCardName.Text = result.Result.Title;
                                this.tbCardDesc.Text = result.Result.Description;
                                if (result.Result.Goods != null)
                                {
                                    if (result.Result.Goods.Count > 0)
                                    {
                                        memberBeans.Clear();
                                        memberBeans.AddRange(result.Result.Goods);
                                        // Index 1 highlights the second good, not the first. With
                                        // a single good no card matches, so goodsId keeps whatever
                                        // value it had before.
                                        SetData(1);
                                    }
                                }
                            }
                        }
                        else
                        {
                            OftenUtils.ShowToast(result.Message);
                        }
                    }
                    else
                    {
                        OftenUtils.ShowToast("网络请求失败，请稍后重试");
                    }
                });
            });
        }

        /// <summary>
        /// Id of the highlighted card. It is set only in SetData and read by getOrderNo, and stays
        /// null until a load has highlighted a card.
        /// </summary>
        private string goodsId;


        /// <summary>
        /// Rebuilds every card from memberBeans on each call. Only the card whose index equals pos
        /// is marked, and its Id is taken into goodsId; a pos outside 0..Count-1 highlights nothing
        /// and leaves goodsId unchanged. Each card receives its own index and this control.
        /// Example: with three goods and pos 2, cards 0 and 1 are plain and card 2 is highlighted.
        /// </summary>
        public void SetData(int pos)
        {
            this.ungdMember.Children.Clear();
            for (int i = 0; i < memberBeans.Count; i++)
            {
                ProductControl productControl;
                if (i == pos)
                {
                    // The third text is built from Point; for example, a Point of 20 gives
                    // "每日20点".
                    productControl = new ProductControl(memberBeans[i].GoodName, memberBeans[i].Price.ToString(), "每日" + memberBeans[i].Point.ToString() + "点", true, i, this);
                    goodsId = memberBeans[i].Id;
                }
                else
                {
                    productControl = new ProductControl(memberBeans[i].GoodName, memberBeans[i].Price.ToString(), "每日" + memberBeans[i].Point.ToString() + "点", false, i,this);
                }
                this.ungdMember.Children.Add(productControl);
            }
        }

        /// <summary>
        /// Tier tabs: both handlers re-run SetView, so clicking the tab that is already selected
        /// reloads its goods.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetView(1);
        }

        private void Grid_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            SetView(2);
        }

        /// <summary>
        /// 1金卡会员，2钻石会员
        /// </summary>
        /// <param name="type"></param>
        private void SetView(int type)
        {
            // Any type other than 1 takes the second branch and behaves as 2. Both branches make
            // all six description elements visible and then request goods, the first tier with
            // typeId "2" and the second with "3".
            if (type == 1)
            {
                tbGold.Foreground = OftenUtils.GetColorBrush("#E6000000");
                brGold.Background = OftenUtils.GetColorBrush("#E6000000");
                tbDiamond.Foreground = OftenUtils.GetColorBrush("#80000000");
                brDiamond.Background = OftenUtils.GetColorBrush("#00FFFFFF");

                gdMemberBg.Background = OftenUtils.GetImgBrush(AppDomain.CurrentDomain.BaseDirectory + @"/image/icon_glod_bg.png");
                tbCardName.Foreground = OftenUtils.GetColorBrush("#AA5200");
                tbCardDesc.Foreground = OftenUtils.GetColorBrush("#AA5200");
                this.igDesc1.Visibility = Visibility.Visible;
                this.igDesc2.Visibility = Visibility.Visible;
                this.igDesc3.Visibility = Visibility.Visible;
                this.tbDesc1.Visibility = Visibility.Visible;
                this.tbDesc2.Visibility = Visibility.Visible;
                this.tbDesc3.Visibility = Visibility.Visible;
                GetData("2");

            }
            else
            {
                tbGold.Foreground = OftenUtils.GetColorBrush("#80000000");
                brGold.Background = OftenUtils.GetColorBrush("#00FFFFFF");
                tbDiamond.Foreground = OftenUtils.GetColorBrush("#E6000000");
                brDiamond.Background = OftenUtils.GetColorBrush("#E6000000");
                gdMemberBg.Background = OftenUtils.GetImgBrush(AppDomain.CurrentDomain.BaseDirectory + @"/image/icon_diamond_bg.png");
                tbCardName.Foreground = OftenUtils.GetColorBrush("#996CEA");
                tbCardDesc.Foreground = OftenUtils.GetColorBrush("#996CEA");
                this.igDesc1.Visibility = Visibility.Visible;
                this.igDesc2.Visibility = Visibility.Visible;
                this.igDesc3.Visibility = Visibility.Visible;
                this.tbDesc1.Visibility = Visibility.Visible;
                this.tbDesc2.Visibility = Visibility.Visible;
                this.tbDesc3.Visibility = Visibility.Visible;
                GetData("3");
            }
        }

        /// <summary>
        /// Payment option passed to PayCodeWindow and PayTipsWindow. A value of 1 marks igWechat as
        /// selected; any other value marks igAli.
        /// </summary>
        private int buyType = 1;
        /// <summary>
        /// Stores the choice first, then swaps the two indicator images between the selected and
        /// unselected pictures loaded from the application's base directory.
        /// </summary>
        private void SetBuyType(int type)
        {
            this.buyType = type;
            string selectTrue = AppDomain.CurrentDomain.BaseDirectory + @"/image/buy_select_true.png";
            string selectFalse = AppDomain.CurrentDomain.BaseDirectory + @"/image/buy_select_false.png";
            if (type == 1)
            {
                this.igWechat.Source = OftenUtils.GetImgBitmap(selectTrue);
                this.igAli.Source = OftenUtils.GetImgBitmap(selectFalse);
            }
            else
            {
                this.igWechat.Source = OftenUtils.GetImgBitmap(selectFalse);
                this.igAli.Source = OftenUtils.GetImgBitmap(selectTrue);
            }
        }

        /// <summary>
        /// Opens PostageWindow modally; this handler does not return until that window closes.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            new MineWindow.PostageWindow().ShowDialog();
        }

        private void Grid_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            SetBuyType(1);
        }

        private void Grid_MouseLeftButtonDown_3(object sender, MouseButtonEventArgs e)
        {
            SetBuyType(2);
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            getOrderNo();
        }

        /// <summary>
        /// Posts a JSON body with goodsId and a quantity of 1. The await resumes on the click's
        /// context, so the windows below open from the UI thread. A null reply or an empty order id
        /// shows a toast, and a failed reply shows the server's message.
        /// </summary>
        private async void getOrderNo()
        {
            // The body uses goodsId as set by the most recent SetData call that highlighted a
            // card.
            var jsonObject = new JsonObject
            {
                ["goodId"] = this.goodsId,
                ["quantity"] = 1
            };
            var response = HttpUtils.BasePost<string>(jsonObject.ToString(), HttpUrl.GetOrder, true, 30);
            var result = await response;
            if (result != null)
            {

                if (result.IsSucceed)
                {
                    // On success, an empty Message leads straight to PayCodeWindow. A non-empty
                    // Message is shown first through PayTipsWindow, which also receives the order
                    // id and buyType.
                    if (string.IsNullOrEmpty(result.Message))
                    {
                        string orderId = result.Result;
                        if (!string.IsNullOrEmpty(orderId))
                        {
                            new PayCodeWindow(orderId, this.buyType).ShowDialog();
                        }
                        else
                        {
                            OftenUtils.ShowToast("获取支付失败");
                        }
                    }
                    else
                    {
                        string orderId = result.Result;
                        if (!string.IsNullOrEmpty(orderId))
                        {
                            new PayTipsWindow(result.Message, orderId, this.buyType).ShowDialog();
                        }
                        else
                        {
                            OftenUtils.ShowToast("获取支付失败");
                        }
                    }
                }
                else
                {
                    OftenUtils.ShowToast(result.Message);
                }
            }
            else
            {
                OftenUtils.ShowToast("获取支付失败");
            }
        }
    }
}
