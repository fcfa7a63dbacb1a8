/*
 * Draws a translation overlay. It reads the stored capture area, then adds one white, wrapping
 * TextBlock per recognized block of the result. Each block is placed at its own position offset by
 * the area's top-left corner.
 */
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WpfAppTest.Model;

namespace WpfAppTest
{
    /// <summary>
    /// ShowImageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShowImageWindow : Window
    {
        public ShowImageWindow(ScreenTranslateBean screenTranslateBean)
        {
            InitializeComponent();

            showImage(screenTranslateBean);


        }

        private async void showImage(ScreenTranslateBean screenTranslateBean)
        {
            ScreenAreaBean? screenAreaBean = null;
            await Task.Run(delegate
            {
                screenAreaBean = ScreenAreaManager.Instance.GetData();
            });

            // Without a stored area, nothing is drawn.
            if (screenAreaBean != null)
            {
                double Left = screenAreaBean.Left;
                double Top = screenAreaBean.Top;


                List<ContentBean>? list = screenTranslateBean.Data.Content;
                if (list != null && list.Count() > 0)
                {
                    foreach (ContentBean item in list)
                    {
                        // Points[0] and Points[2] are taken as opposite corners of the block, so
                        // each entry needs at least three points.
                        creatViewT(item.Dst, item.Points[0].X, item.Points[0].Y, item.Points[2].X, item.Points[2].Y,Left,Top);
                    }
                }

            }
        }

        /// <summary>
        /// Example: corners (10,20) and (110,60) in an area at (300,200) give Width 100, MinHeight
        /// 40 and Margin (314, 224), which includes the fixed 4-pixel offset.
        /// </summary>
        private void creatViewT(String text, int mX, int mY, int lX, int lY,double CutLeft,double CutTop)
        {
            TextBlock textBlock = new TextBlock
            {
                Width = Math.Abs(lX - mX),
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,

            };

            textBlock.TextWrapping = TextWrapping.Wrap;
            textBlock.Background = Brushes.White;
            textBlock.Margin = new Thickness(CutLeft + mX+4, CutTop + mY+4, 0, 0);
            textBlock.MinHeight=Math.Abs(lY - mY);
            textBlock.Text = text;
            textBlock.FontSize = 14;
            content.Children.Add(textBlock);
        }
    }
}
