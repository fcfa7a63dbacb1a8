/*
 * Shows a points purchase panel. On construction it loads the goods for typeId "1", draws them as
 * selectable cards and fills seven description fields from the highlighted good's name. The
 * highlighted card's Id is kept in goodsId and the payment option in buyType. The buy button posts
 * goodsId to create an order, then opens a payment code window, a tips window or a toast depending
 * on the reply. The loading and ordering flow matches the member tier panel, but there is no tier
 * switch, so goods are requested only from the constructor.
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
    /// PointControl.xaml 的交互逻辑
    /// </summary>
    public partial class PointControl : UserControl
    {
        /// <summary>
        /// GetData starts before SetBuyType, but because it is async void the request keeps running
        /// after the constructor returns. SetBuyType then paints the default option 1.
        /// </summary>
        public PointControl()
        {
            InitializeComponent();
            GetData();
            SetBuyType(buyType);
        }

        /// <summary>
        /// Same loading path as the tier panel, but typeId is fixed to "1" and no title or
        /// description fields are touched. A success whose Goods is null or empty leaves the cards
        /// unchanged, and a null or failed reply ends in a toast.
        /// </summary>
        private async void GetData()
        {
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "typeId","1"}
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
                                if (result.Result.Goods != null)
                                {
                                    if (result.Result.Goods.Count > 0)
                                    {
                                        goods.Clear();
                                        goods.AddRange(result.Result.Goods);
                                        // Highlights index 1, the second good. With only one good
                                        // no card is highlighted, so goodsId and the description
                                        // texts stay as they were.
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
        /// readonly fixes only the list instance; its contents are cleared and refilled on each
        /// non-empty load.
        /// </summary>
        private readonly List<MemberBean.Good> goods = new List<MemberBean.Good>();

        private string goodsId;

        /// <summary>
        /// Rebuilds all cards on each call and appends "元" to each price. Only the card at pos is
        /// highlighted, and only that card sets goodsId and the description fields. Example: for
        /// goods named "600点" and "1200点" with pos 1, the second card is highlighted and the
        /// descriptions come from the "1200点" case.
        /// </summary>
        public void SetData(int pos)
        {
            this.ungdMember.Children.Clear();
            for (int i = 0; i < goods.Count; i++)
            {
                ProductPointControl productControl;
                if (i == pos)
                {
                    productControl = new ProductPointControl(goods[i].GoodName, goods[i].Price.ToString() + "元", true, i, this);
                    goodsId = goods[i].Id;
                    SetTBDesc(goods[i].GoodName);
                }
                else
                {
                    productControl = new ProductPointControl(goods[i].GoodName, goods[i].Price.ToString() + "元", false, i, this);
                }
                this.ungdMember.Children.Add(productControl);
            }
        }

        /// <summary>
        /// Matches the good name exactly against six hard-coded names. Any other name, including
        /// one that differs only in spacing, matches no case and leaves all seven fields showing
        /// their previous text.
        /// </summary>
        private void SetTBDesc(string goodName)
        {
            switch (goodName)
            {
                case "600点":
                    tbDesc1.Text = "600分钟";
                    tbDesc2.Text = "600次";
                    tbDesc3.Text = "400次";
                    tbDesc4.Text = "600次";
                    tbDesc5.Text = "600分钟";
                    tbDesc6.Text = "600分钟";
                    tbDesc7.Text = "133篇";
                    break;
                case "1200点":
                    tbDesc1.Text = "20小时";
                    tbDesc2.Text = "1200次";
                    tbDesc3.Text = "800次";
                    tbDesc4.Text = "1200次";
                    tbDesc5.Text = "20小时";
                    tbDesc6.Text = "20小时";
                    tbDesc7.Text = "267篇";
                    break;
                case "2520点":
                    tbDesc1.Text = "42小时";
                    tbDesc2.Text = "2520次";
                    tbDesc3.Text = "1680次";
                    tbDesc4.Text = "2520次";
                    tbDesc5.Text = "42小时";
                    tbDesc6.Text = "42小时";
                    tbDesc7.Text = "560篇";
                    break;
                case "3300点":
                    tbDesc1.Text = "55小时";
                    tbDesc2.Text = "3300次";
                    tbDesc3.Text = "2200次";
                    tbDesc4.Text = "3300次";
                    tbDesc5.Text = "55小时";
                    tbDesc6.Text = "55小时";
                    tbDesc7.Text = "733篇";
                    break;
                case "5340点":
                    tbDesc1.Text = "89小时";
                    tbDesc2.Text = "5340次";
                    tbDesc3.Text = "3560次";
                    tbDesc4.Text = "5340次";
                    tbDesc5.Text = "89小时";
                    tbDesc6.Text = "89小时";
                    tbDesc7.Text = "1187篇";
                    break;
                case "7200点":
                    tbDesc1.Text = "120小时";
                    tbDesc2.Text = "7200次";
                    tbDesc3.Text = "4800次";
                    tbDesc4.Text = "7200次";
                    tbDesc5.Text = "120小时";
                    tbDesc6.Text = "120小时";
                    tbDesc7.Text = "1600篇";
                    break;
            }
        }

        /// <summary>
        /// Opens MoreMemberWindow as a modal dialog.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            new MoreMemberWindow().ShowDialog();
        }

        /// <summary>
        /// Payment option forwarded to the pay windows. A value of 1 selects igWechat; any other
        /// value selects igAli.
        /// </summary>
        private int buyType = 1;
        /// <summary>
        /// Records the type before swapping the two indicator images, so the stored value and the
        /// images match after every call.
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

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetBuyType(1);
        }

        private void Grid_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            SetBuyType(2);
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            getOrderNo();
        }

        /// <summary>
        /// Opens PostageWindow as a modal dialog.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            new MineWindow.PostageWindow().ShowDialog();
        }

        /// <summary>
        /// Same order step as the tier panel: it posts goodsId with quantity 1. On success it opens
        /// PayCodeWindow when Message is empty, or PayTipsWindow showing the Message otherwise. An
        /// empty order id, a null reply or a failed reply ends in a toast instead.
        /// </summary>
        private async void getOrderNo()
        {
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
