/*
 * A membership purchase window that loads one product category from the server, shows each product
 * as a ProductControl card, and places an order for the selected one. The constructor marks
 * payment option 1 and then starts a fetch with typeId 4 behind a loading window. On success,
 * memberBeans is replaced and SetData(1) builds the cards. Card clicks call SetData again, which
 * rebuilds all cards and records the selected product's id in goodsId. The buy button posts that
 * id with quantity 1 and opens a payment code or payment tips dialog, depending on whether the
 * server returned a message.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.dialog;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;
using static WpfAppTest.Model.MemberBean;

namespace WpfAppTest.Control.Member
{
    /// <summary>
    /// ScreenMemberWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenMemberWindow : Window
    {
        private readonly List<Good> memberBeans = new List<Good>();
        /// <summary>
        /// The payment option is 1 or 2; it is set by SetBuyType and handed to whichever payment
        /// dialog opens.
        /// </summary>
        private int buyType = 1;
        /// <summary>
        /// The selected product's id. It stays null until SetData runs with an index inside the
        /// list.
        /// </summary>
        private string goodsId;
        public ScreenMemberWindow()
        {
            InitializeComponent();
            SetBuyType(buyType);
            GetData();
        }

        /// <summary>
        /// Because this is async void, the constructor does not wait for it. The window appears
        /// before any products arrive.
        /// </summary>
        private async void GetData()
        {
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "typeId", "4" }
            };
            await BaseLoadingWindow.ShowAsync(async () =>
            {
                var response = await HttpUtils.BaseGetAsync<MemberBean>(HttpUrl.GetMemberInfo, param);
                var result = response;
                // Control and memberBeans updates are marshalled to the UI thread, because the
                // awaited request may resume elsewhere.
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
                                // A missing or empty goods list leaves the previous cards and
                                // goodsId untouched and shows no toast.
                                if (result.Result.Goods != null && result.Result.Goods.Count > 0)
                                {
                                    memberBeans.Clear();
                                    memberBeans.AddRange(result.Result.Goods);
                                    // The initial selection is index 1, the second product. With
                                    // only one product, no card is highlighted and goodsId stays
                                    // null.
                                    SetData(1);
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
        /// Rebuilds every card from memberBeans, highlighting only index pos and storing its id.
        /// For example, with three goods and pos 2, cards 0 and 1 are plain, card 2 is highlighted,
        /// and goodsId becomes the third product's id. A pos outside 0..Count-1 selects nothing and
        /// keeps the old goodsId.
        /// </summary>
        public void SetData(int pos)
        {
            ungdMember.Children.Clear();
            for (int i = 0; i < memberBeans.Count; i++)
            {
                if (i == pos)
                {
                    var control = new ProductControl(memberBeans[i].GoodName, memberBeans[i].Price.ToString(), "不限次数", true, i, this);
                    goodsId = memberBeans[i].Id;
                    ungdMember.Children.Add(control);
                }
                else
                {
                    var control = new ProductControl(memberBeans[i].GoodName, memberBeans[i].Price.ToString(), "不限次数", false, i, this);
                    ungdMember.Children.Add(control);
                }
            }
        }

        /// <summary>
        /// Swaps two images between the payment icons: wxBuyPath holds the selected-state image and
        /// aliBuyPath the unselected one. Type 1 puts the selected image on igWechat; any other
        /// value puts it on igAli.
        /// </summary>
        private void SetBuyType(int type)
        {
            this.buyType = type;
            var wxBuyPath = AppDomain.CurrentDomain.BaseDirectory + "/image/buy_select_true.png";
            var aliBuyPath = AppDomain.CurrentDomain.BaseDirectory + "/image/buy_select_false.png";
            if (type == 1)
            {
                igWechat.Source = OftenUtils.GetImgBitmap(wxBuyPath);
                igAli.Source = OftenUtils.GetImgBitmap(aliBuyPath);
            }
            else
            {
                igWechat.Source = OftenUtils.GetImgBitmap(aliBuyPath);
                igAli.Source = OftenUtils.GetImgBitmap(wxBuyPath);
            }
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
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
        /// The order request combines the product chosen through SetData with the payment option
        /// from SetBuyType.
        /// </summary>
        private async void getOrderNo()
        {
            var jsonObject = new JsonObject
            {
                { "goodId", goodsId },
                { "quantity", 1 }
            };
            string param = jsonObject.ToString();
            var response = await HttpUtils.BasePost<string>(param, HttpUrl.GetOrder);
            if (response != null)
            {
                if (response.IsSucceed)
                {
                    // On success, an empty message means the payment code opens directly. A
                    // non-empty message is shown first through PayTipsWindow together with the
                    // order number. In either branch, an empty order number produces a failure
                    // toast instead.
                    if (string.IsNullOrEmpty(response.Message))
                    {
                        var orderNo = response.Result;
                        if (!string.IsNullOrEmpty(orderNo))
                        {
                            PayCodeWindow payCodeWindow = new PayCodeWindow(orderNo, buyType);
                            payCodeWindow.ShowDialog();
                        }
                        else
                        {
                            OftenUtils.ShowToast("获取支付失败");
                        }
                    }
                    else
                    {
                        var orderNo = response.Result;
                        if (!string.IsNullOrEmpty(orderNo))
                        {
                            PayTipsWindow payCodeWindow = new PayTipsWindow(response.Message, orderNo, buyType);
                            payCodeWindow.ShowDialog();
                        }
                        else
                        {
                            OftenUtils.ShowToast("获取支付失败");
                        }
                    }
                }
                else
                {
                    // When the server reports failure, its own message is shown unchanged.
                    OftenUtils.ShowToast(response.Message);
                }
            }
            else
            {
                OftenUtils.ShowToast("获取支付失败");
            }
        }
    }
}
