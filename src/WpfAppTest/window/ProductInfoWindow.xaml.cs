/*
 * Shows one product's price and points, lets the user pick one of two payment options, and opens
 * PayCodeWindow with the product id and chosen option. The constructor selects option 1, stores
 * the id and starts getInfo without awaiting it. The window therefore appears before the request
 * returns, and the text fields fill in afterwards. The two border click handlers switch the option
 * through setBuyView, which keeps buyType in step with the highlighted choice.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using WpfAppTest.Contant;
using WpfAppTest.Common;
using WpfAppTest.Down;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;
using WpfAppTest.window;
using System.Collections.Concurrent;
using WpfAppTest.Control.Member;

namespace WpfAppTest.window
{
    /// <summary>
    /// ProductInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ProductInfoWindow
    {
        private string id;
        /// <summary>
        /// Holds the value last passed to setBuyView and is handed unchanged to PayCodeWindow.
        /// </summary>
        private int buyType;
        public ProductInfoWindow(string id)
        {
            InitializeComponent();
            // Runs before id is assigned; it only touches the option visuals and buyType.
            setBuyView(1);
            this.id = id;
            getInfo();
        }
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            setBuyView(1);
        }

        private void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            setBuyView(2);
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks this window until the payment window closes.
            new PayCodeWindow(id, buyType).ShowDialog();
        }

        private void setBuyView(int type)
        {
            string filepath1 = AppDomain.CurrentDomain.BaseDirectory + "/image/icon_pay_true.png";
            string filepath2 = AppDomain.CurrentDomain.BaseDirectory + "/image/icon_pay_false.png";
            // Each case swaps the selected and unselected icon and border between the two options.
            // Any other value changes no visuals but is still stored in buyType.
            switch (type)
            {
                case 1:
                    ig_wechat.Source = new BitmapImage(new Uri(filepath1));
                    ig_ali.Source = new BitmapImage(new Uri(filepath2));
                    SetBorderTrue(boder_wechat);
                    SetBorderFalse(boder_ali);
                    break;
                case 2:
                    ig_wechat.Source = new BitmapImage(new Uri(filepath2));
                    ig_ali.Source = new BitmapImage(new Uri(filepath1));

                    SetBorderFalse(boder_wechat);
                    SetBorderTrue(boder_ali);
                    break;
                default:
                    break;
            }
            buyType = type;
        }

        //设置边框选中
        private void SetBorderTrue(Border border)
        {
            // Selected and unselected borders differ only in brush colour, and radius and
            // thickness match, so switching does not shift the layout.
            border.BorderBrush = new System.Windows.Media.BrushConverter().ConvertFromString("#F4C6A5") as System.Windows.Media.Brush;
            border.CornerRadius = new System.Windows.CornerRadius(8);
            border.BorderThickness = new Thickness(0.5);
        }
        //设置边框未选中
        private void SetBorderFalse(Border border)
        {
            border.BorderBrush = new System.Windows.Media.BrushConverter().ConvertFromString("#313040") as System.Windows.Media.Brush;
            border.CornerRadius = new System.Windows.CornerRadius(8);
            border.BorderThickness = new Thickness(0.5);
        }

        private void close_Click_1(object sender, RoutedEventArgs e)
        {
            Close();
        }
        //获取信息
        private async void getInfo()
        {            
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("id", id);
            // A null response shows a generic failure toast, and an unsuccessful one shows the
            // server message. A successful response with a null Result changes nothing.
            var payResponse = await HttpUtils.BaseGetAsync<GoodsInfoBean>(HttpUrl.GetGoodInfo, parameters, true, 30);
            if (payResponse != null)
            { 
                if (payResponse.IsSucceed)
                {
                    GoodsInfoBean bean = payResponse.Result;
                    if (bean !=null)
                    {                    
                        string price = bean.price.ToString();
                        string points = bean.basicPoint.ToString();
                        this.price.Text = price;
                        this.point.Text = points;
                        // The total shown equals the single price; no quantity is applied.
                        total_price.Text = price;
                    }
                }
                else 
                {
                    OftenUtils.ShowToast(payResponse.Message);
                }
            }
            else
            {
                OftenUtils.ShowToast("获取信息失败");
            }
        }
    }
}
