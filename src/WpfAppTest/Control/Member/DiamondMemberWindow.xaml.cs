/*
 * Shows one membership tier as a row of product cards with a choice of two payment options, then
 * places an order for the selected card. The constructor starts GetData, which loads the tier with
 * typeId 3 behind a loading window and fills memberBeans. SetData then rebuilds the cards and
 * stores the highlighted good's Id in goodsId. SetBuyType keeps buyType in step with the two
 * selection images. The order button posts goodsId and hands the returned string, together with
 * buyType, to a payment window, so both fields must be set before ordering.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.Control.Member;
using WpfAppTest.dialog;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;
using static WpfAppTest.Model.MemberBean;
using WpfAppTest.MineWindow;

namespace WpfAppTest.Control.Member
{
    /// <summary>
    /// DiamondMemberWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DiamondMemberWindow : Window
    {
        /// <summary>
        /// Goods of the loaded tier in server order; the card at index i in ungdMember always shows
        /// memberBeans[i].
        /// </summary>
        private List<Good> memberBeans = new List<Good>();
        /// <summary>
        /// Id of the card SetData last marked as selected; getOrderNo sends it, and it stays null
        /// until SetData matches a position.
        /// </summary>
        private string goodsId;
        //支付方式 1微信2支付宝
        private int buyType = 1;
        public DiamondMemberWindow()
        {
            InitializeComponent();
            // GetData is async void, so it returns at its first await; SetBuyType runs before any
            // data arrives.
            GetData();
            SetBuyType(buyType);
        }

        private async void GetData()
        {
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "typeId", "3" }
            };
            await BaseLoadingWindow.ShowAsync(async () =>
            {
                var result = await HttpUtils.BaseGetAsync<WpfAppTest.Model.MemberBean>(HttpUrl.GetMemberInfo, param, true, 30);
                // The result updates controls owned by the window, so it is applied through the
                // window's Dispatcher and not directly inside the loading callback.
                await Dispatcher.InvokeAsync(() =>
                {
                    if (result != null)
                    {
                        if (result.IsSucceed)
                        {
                            if (result.Result != null)
                            {
                                tbCardName.Text = result.Result.Title;
                                tbCardDesc.Text = result.Result.Description;
                                // When goods are missing or empty, only the title and description
                                // change; the existing cards, memberBeans and goodsId stay as they
                                // were.
                                if (result.Result.Goods != null && result.Result.Goods.Count > 0)
                                {
                                    memberBeans.Clear();
                                    memberBeans.AddRange(result.Result.Goods);
                                    // Index 1 preselects the second good on first load.
                                    SetData(1);
                                }
                            }
                        }
                        else
                        {
                            WpfAppTest.Common.OftenUtils.ShowToast(result.Message);
                        }
                    }
                    else
                    {
                        WpfAppTest.Common.OftenUtils.ShowToast("网络请求失败，请稍后重试");
                    }
                });
            });

        }

        /// <summary>
        /// Clears and rebuilds every card so that only the one at pos is marked selected. A pos
        /// outside 0..Count-1 marks none and leaves goodsId unchanged. It is public, and each card
        /// gets its own index and this window.
        /// </summary>
        public void SetData(int pos)
        {
            ungdMember.Children.Clear();
            for (int i = 0; i < memberBeans.Count; i++)
            {
                ProductControl productControl;
                if (i == pos)
                {
                    // The third argument is a per-day point label built from Point; for example,
                    // Point 5 gives "每日5点".
                    productControl = new ProductControl(memberBeans[i].GoodName, memberBeans[i].Price.ToString(), "每日" + memberBeans[i].Point.ToString() + "点", true, i, this);

                    goodsId = memberBeans[i].Id;
                }
                else
                {
                    productControl = new ProductControl(memberBeans[i].GoodName, memberBeans[i].Price.ToString(), "每日" + memberBeans[i].Point.ToString() + "点", false, i, this);
                }
                ungdMember.Children.Add(productControl);
            }
        }

        /// <summary>
        /// Any type other than 1 is displayed as the second option, but the raw value is still
        /// stored and later passed to the payment window.
        /// </summary>
        private void SetBuyType(int type)
        {
            buyType = type;
            string trueImg = AppDomain.CurrentDomain.BaseDirectory + "/image/buy_select_true.png";
            string falseImg = AppDomain.CurrentDomain.BaseDirectory + "/image/buy_select_false.png";
            if (type == 1)
            {
                igWechat.Source = OftenUtils.GetImgBitmap(trueImg);
                igAli.Source = OftenUtils.GetImgBitmap(falseImg);
            }
            else
            {
                igWechat.Source = OftenUtils.GetImgBitmap(falseImg);
                igAli.Source = OftenUtils.GetImgBitmap(trueImg);
            }
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Opens PostageWindow modally, and this handler waits until it closes.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PostageWindow postageWindow = new PostageWindow();
            postageWindow.ShowDialog();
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
        /// Posts a single unit of goodsId. After the await the method resumes on the UI context of
        /// the click handler, so windows and toasts are created here without the Dispatcher.
        /// </summary>
        private async void getOrderNo()
        {
            string json = new JsonObject
            {
                { "goodId", goodsId },
                { "quantity", 1 }
            }.ToString();
            var result = await HttpUtils.BasePost<string>(json, HttpUrl.GetOrder, true, 30);
            if (result != null)
            {
                if (result.IsSucceed)
                {
                    // An empty Message means a plain payment, and Result goes straight to
                    // PayCodeWindow. A non-empty Message is shown through PayTipsWindow, which
                    // also receives the same Result and buyType.
                    if (string.IsNullOrEmpty(result.Message))
                    {
                        string? codeUrl = result.Result;
                        if (!string.IsNullOrEmpty(codeUrl))
                        {
                            PayCodeWindow payCodeWindow = new PayCodeWindow(codeUrl, buyType);
                            payCodeWindow.ShowDialog();
                        }
                        else
                        {
                            WpfAppTest.Common.OftenUtils.ShowToast("获取支付失败");
                        }

                    }
                    else
                    {
                        string? codeUrl = result.Result;
                        if (!string.IsNullOrEmpty(codeUrl))
                        {
                            PayTipsWindow payCodeWindow = new PayTipsWindow(result.Message, codeUrl, buyType);
                            payCodeWindow.ShowDialog();
                        }
                        else
                        {
                            WpfAppTest.Common.OftenUtils.ShowToast("获取支付失败");
                        }
                    }
                }
                else
                {
                    // A server-side failure shows the server's own message, while a null response
                    // or an empty Result shows a fixed payment-failed toast.
                    WpfAppTest.Common.OftenUtils.ShowToast(result.Message);
                }

            }
            else
            {
                WpfAppTest.Common.OftenUtils.ShowToast("获取支付失败");
            }
        }
    }
}
