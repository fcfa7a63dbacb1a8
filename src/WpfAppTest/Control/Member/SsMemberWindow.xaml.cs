/*
 * A purchase window with two product categories chosen by tabs. Choosing a tab restyles the tab
 * headers and fetches typeId 5 or 6. A successful fetch replaces the goods list and builds
 * ProductPointControl cards with the first item selected. Card clicks call SetData to rebuild the
 * cards and remember the selected product's id, and payment option clicks call SetBuyType. The buy
 * button posts an order for the selected id and opens a payment code or payment tips dialog. The
 * constructor sets payment option 1 and opens tab 1, which starts the first fetch without waiting
 * for it.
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
using WpfAppTest.MineWindow;

namespace WpfAppTest.Control.Member
{
    /// <summary>
    /// SsMemberWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SsMemberWindow : Window
    {
        private readonly List<Good> goods = new List<Good>();
        private int buyType = 1;
        /// <summary>
        /// Switching tabs does not clear this field, so it keeps the previous tab's product until
        /// the new fetch succeeds and SetData(0) runs.
        /// </summary>
        private string goodsId;
        public SsMemberWindow()
        {
            InitializeComponent();
            SetBuyType(buyType);
            SetView(1);
        }

        /// <summary>
        /// Fetches one category by typeId behind a loading window and applies the result on the UI
        /// thread.
        /// </summary>
        private async void GetData(string typeId)
        {
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "typeId", typeId }
            };
            await BaseLoadingWindow.ShowAsync(async () =>
            {
                var response = await HttpUtils.BaseGetAsync<MemberBean>(HttpUrl.GetMemberInfo, param);
                var result = response;
                await Dispatcher.InvokeAsync(() =>
                {
                    if (result != null)
                    {
                        if (result.IsSucceed)
                        {
                            // Missing or empty goods leave the previous list, cards and goodsId in
                            // place, with no toast.
                            if (result.Result != null && result.Result.Goods != null && result.Result.Goods.Count > 0)
                            {
                                goods.Clear();
                                goods.AddRange(result.Result.Goods);
                                // The first product is selected after each load, whereas
                                // ScreenMemberWindow starts at index 1.
                                SetData(0);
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
        /// Performs the same rebuild as ScreenMemberWindow: it clears all cards, highlights only
        /// index pos and records its id. Here the price label also gets the 元 suffix, so a Price
        /// whose string form is 30 shows as "30元".
        /// </summary>
        public void SetData(int pos)
        {
            ungdMember.Children.Clear();
            for (int i = 0; i < goods.Count; i++)
            {
                if (i == pos)
                {
                    var control = new ProductPointControl(goods[i].GoodName, goods[i].Price.ToString() + "元", true, i, this);
                    goodsId = goods[i].Id;
                    ungdMember.Children.Add(control);
                }
                else
                {
                    var control = new ProductPointControl(goods[i].GoodName, goods[i].Price.ToString() + "元", false, i, this);
                    ungdMember.Children.Add(control);
                }
            }
        }

        /// <summary>
        /// Type 1 highlights the tbSuper/brSuper tab and loads typeId 5; any other value highlights
        /// tbHigh/brHigh and loads typeId 6. The colours are ARGB. #E6000000 is black at alpha 230
        /// of 255 (about 90% opaque), and #00FFFFFF has alpha 0, so the unselected tab background
        /// is fully transparent.
        /// </summary>
        private void SetView(int type)
        {
            if (type == 1)
            {
                tbSuper.Foreground = OftenUtils.GetColorBrush("#E6000000");
                brSuper.Background = OftenUtils.GetColorBrush("#E6000000");

                tbHigh.Foreground = OftenUtils.GetColorBrush("#80000000");
                brHigh.Background = OftenUtils.GetColorBrush("#00FFFFFF");
                GetData("5");
            }
            else
            {
                tbSuper.Foreground = OftenUtils.GetColorBrush("#80000000");
                brSuper.Background = OftenUtils.GetColorBrush("#00FFFFFF");

                tbHigh.Foreground = OftenUtils.GetColorBrush("#E6000000");
                brHigh.Background = OftenUtils.GetColorBrush("#E6000000");
                GetData("6");
            }
        }

        /// <summary>
        /// Performs the same icon swap as ScreenMemberWindow: option 1 puts the selected image on
        /// igWechat, and anything else puts it on igAli. buyType is the value the payment dialogs
        /// receive.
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
            SetView(1);
        }

        private void Grid_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            SetView(2);
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens modally, so this handler waits until PostageWindow closes.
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
        /// Follows the same order flow as ScreenMemberWindow. Success with an empty message opens
        /// PayCodeWindow, and success with a message opens PayTipsWindow with that message. An
        /// empty order number, a failed response or a null response each end in a toast.
        /// </summary>
        private async void getOrderNo()
        {
            var jsonObject = new JsonObject
            {
                { "goodId", goodsId },
                { "quantity", 1 }
            };
            string param = jsonObject.ToString();
            // The continuation resumes on the UI context captured by this await, so the dialogs
            // below open on the UI thread without a Dispatcher call.
            var response = await HttpUtils.BasePost<string>(param, HttpUrl.GetOrder);
            if (response != null)
            {
                if (response.IsSucceed)
                {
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
