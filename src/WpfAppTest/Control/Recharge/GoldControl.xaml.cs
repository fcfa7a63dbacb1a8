/*
 * Shows one package fetched from the goods endpoint and lets the user choose a payment method
 * before paying for it. The constructor selects payment option 1 and then starts getData
 * asynchronously, so the control appears first and goodsId is 0 until a match arrives. getData
 * keeps items with Type 2 and MontylyLevel 1 and fills the price, name and description from the
 * first match. The buy button opens PayCodeWindow modally with goodsId and buyType, and the two
 * payment grids change only buyType and the check images.
 */
using System;
using System.Collections.Generic;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using WpfAppTest.MineWindow;
using System.Windows.Media.Imaging;
using FentaLia.Common;

namespace WpfAppTest.Control.Recharge
{
    /// <summary>
    /// GoldControl.xaml 的交互逻辑
    /// </summary>
    public partial class GoldControl : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// Id of the package on display; only getData assigns it, so it stays 0 if nothing matches.
        /// </summary>
        private int goodsId;
        //1微信 2支付宝
        private int buyType;

        public GoldControl()
        {
            InitializeComponent();
            setBuyView(1);
            getData();
        }

        /// <summary>
        /// A null result counts as a failed request and an unsuccessful result shows the server's
        /// message; an empty list or no match leaves the view and goodsId unchanged with no
        /// message.
        /// </summary>
        private async void getData()
        {
            var result = await HttpUtils.BaseGetAsync<List<GoodsBean>>(HttpUrl.GetGoods, null, true, 30);
            if (result != null)
            {
                if (result.IsSucceed)
                {
                    if (result.Result != null && result.Result.Count > 0)
                    {
                        List<GoodsBean> goods = new List<GoodsBean>();
                        foreach (GoodsBean item in result.Result)
                        {
                            // Missing Type or MontylyLevel values become 0 through
                            // GetValueOrDefault and so are skipped.
                            if (2 == item.Type.GetValueOrDefault())
                            {
                                if (1 == item.MontylyLevel.GetValueOrDefault())
                                {
                                    goods.Add(item);
                                }
                            }
                        }

                        // Only the first match in server order is used.
                        if (goods.Count > 0)
                        {
                            goodsId = goods[0].Id.Value;
                            price.Text = goods[0].Price.ToString();
                            name.Text = goods[0].GoodName;
                            // For example, a DailyPoint of 20 gives "每日刷新20点会员额度".
                            desc.Text = "每日刷新" + goods[0].DailyPoint.ToString() + "点会员额度";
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
        }


        /// <summary>
        /// Exchanges the selected and unselected check images between the two payment rows; any
        /// type other than 1 or 2 changes no image but is still kept in buyType.
        /// </summary>
        private void setBuyView(int type)
        {
            string sel = AppDomain.CurrentDomain.BaseDirectory + "/image/buy_select_true.png";
            string no = AppDomain.CurrentDomain.BaseDirectory + "/image/buy_select_false.png";
            switch (type)
            {
                case 1:
                    wechat_state.Source = new BitmapImage(new Uri(sel));
                    ali_state.Source = new BitmapImage(new Uri(no));
                    break;
                case 2:
                    wechat_state.Source = new BitmapImage(new Uri(no));
                    ali_state.Source = new BitmapImage(new Uri(sel));
                    break;
            }

            buyType = type;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            setBuyView(1);
        }

        private void Grid_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            setBuyView(2);
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            PayCodeWindow payCodeWindow = new PayCodeWindow(goodsId.ToString(), buyType);
            // ShowDialog blocks until the pay window is closed.
            payCodeWindow.ShowDialog();
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PostageWindow postageWindow = new PostageWindow();
            postageWindow.ShowDialog();
        }
    }
}
