/*
 * Lists every goods item with Type 1 as a ProductItemControl tile and pays for whichever tile is
 * selected. getData fills goodsBeans and builds the tiles with the second one highlighted by
 * default. Each tile calls clickView with its own index, which moves the IsSelect flag onto that
 * bean and rebuilds the tiles from the flags. The buy button takes the Id of the first flagged
 * bean, or else the goodsId preset by getData, and opens PayCodeWindow with the chosen payment
 * type.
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
using System.Windows.Media.Imaging;
using WpfAppTest.MineWindow;
using System.Windows.Controls.Primitives;
using FentaLia.Common;

namespace WpfAppTest.Control.Recharge
{
    /// <summary>
    /// PointControl.xaml 的交互逻辑
    /// </summary>
    public partial class PointControl : System.Windows.Controls.UserControl
    {

        private int goodsId;
        /// <summary>
        /// Packages in server order; a tile's position is its index in this list, so clickView
        /// depends on the list matching the tiles currently shown.
        /// </summary>
        private List<GoodsBean> goodsBeans = new List<GoodsBean>();
        //1微信 2支付宝
        private int buyType;

        

        public PointControl()
        {
            InitializeComponent();
            setBuyView(1);
            getData();

           
        }
        private async void getData()
        {
            var result = await HttpUtils.BaseGetAsync<List<GoodsBean>>(HttpUrl.GetGoods, null, true, 30);
            if (result != null)
            {
                if (result.IsSucceed)
                {
                    if (result.Result != null && result.Result.Count>0)
                    {
                        goodsBeans.Clear();
                        foreach (GoodsBean item in result.Result)
                        {
                            if (1== item.Type.GetValueOrDefault())
                            {
                                goodsBeans.Add(item);
                            }
                        }

                        // Presets the purchase to the second package, matching the tile
                        // addGoodView highlights by default; with fewer than two packages goodsId
                        // stays 0.
                        if (goodsBeans.Count > 1)
                        {
                            goodsId = goodsBeans[1].Id.Value;
                        }

                        addGoodView(false);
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
        /// Removes and recreates every tile on each call. When isSelect is false only index 1 is
        /// highlighted; when it is true each bean's IsSelect flag decides. For example, three beans
        /// built with false give tiles 0, 1 and 2, and only tile 1 is highlighted.
        /// </summary>
        private void addGoodView(bool isSelect)
        {
            product_grid.Children.Clear();
            if (goodsBeans.Count > 0)
            {
                for (int i = 0; i < goodsBeans.Count; i++)
                {
                    GoodsBean goodsBean = goodsBeans[i];
                    // For example, TotalPoint 100 and Price 10 give "100点" and "10元".
                    string desc = goodsBean.TotalPoint+"点";

                    string name = goodsBean.Price + "元";

                    ProductItemControl productItemControl;

                    if (isSelect)
                    {
                        productItemControl = new ProductItemControl(name, desc, goodsBean.IsSelect, i, this);
                    }
                    else
                    {
                        if (i == 1)
                        {
                            productItemControl = new ProductItemControl(name, desc, true, i, this);

                        }
                        else
                        {
                            productItemControl = new ProductItemControl(name, desc, false, i, this);

                        }
                    }

                        product_grid.Children.Add(productItemControl);
                   
                    
                }

                
            }
           
        }


        /// <summary>
        /// Clears every flag and then sets the one at pos, so exactly one bean is flagged before
        /// the rebuild. For example, clicking tile 2 of three leaves the flags false, false, true,
        /// and only tile 2 is highlighted.
        /// </summary>
        public void clickView(int pos)
        {
            foreach (GoodsBean item in this.goodsBeans)
            {
                item.IsSelect = false;
            }
            goodsBeans[pos].IsSelect = true;

            addGoodView(true);
        }

        /// <summary>
        /// Swaps the check images between the two payment rows; a type other than 1 or 2 changes no
        /// image but is still stored.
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

            // The first flagged bean wins; if no bean is flagged, goodsId keeps the second
            // package's Id from getData.
            foreach (GoodsBean item in goodsBeans)
            {
                if (item.IsSelect)
                {
                    goodsId = item.Id.Value;
                    break;
                }
            }

            PayCodeWindow payCodeWindow = new PayCodeWindow(goodsId.ToString(), buyType);
            payCodeWindow.ShowDialog();
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PostageWindow postageWindow = new PostageWindow();
            postageWindow.ShowDialog();

        }
    }
}
