/*
 * Hosts a two-tab membership panel. It swaps its content area between the VIP purchase panel and
 * the points panel and restyles the two tab headers to match. The constructor picks the starting
 * tab, and clicking a header grid rebuilds the content for that tab.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QualaRio.Control.Member;
using QualaRio.Utils;

namespace QualaRio.Control.Function
{
    /// <summary>
    /// MemberControl.xaml 的交互逻辑
    /// </summary>
    public partial class MemberControl : System.Windows.Controls.UserControl
    {
        public MemberControl(bool isVip, bool isTran = false)
        {
            InitializeComponent();
            InitView(isVip);
            // isTran defaults to false; when true, it only makes the top border's background fully
            // transparent (alpha 00).
            if (isTran)
            {
                BrTop.Background = OftenUtlis.ColorToBrush("#00FFFFFF");
            }
        }

        private void InitView(bool isVip)
        {
            if (isVip)
            {
                // A new panel is created on every switch, so returning to the VIP tab runs its
                // constructor again and fetches its goods again.
                Content.Content = new MemberVipControl();
                TbVip.Foreground = OftenUtlis.ColorToBrush("#FFFFFF");
                BrVip.Background = OftenUtlis.ColorToBrush("#FFFFFF");
                TbPoint.Foreground = OftenUtlis.ColorToBrush("#B3FFFFFF");
                BrPoint.Background = OftenUtlis.ColorToBrush("#00FFFFFF");
            }
            else
            {
                Content.Content = new MemberPointControl();
                TbVip.Foreground = OftenUtlis.ColorToBrush("#B3FFFFFF");
                BrVip.Background = OftenUtlis.ColorToBrush("#00FFFFFF");
                TbPoint.Foreground = OftenUtlis.ColorToBrush("#FFFFFF");
                BrPoint.Background = OftenUtlis.ColorToBrush("#FFFFFF");
            }
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitView(true);
        }

        private void Grid_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            InitView(false);
        }
    }
}
