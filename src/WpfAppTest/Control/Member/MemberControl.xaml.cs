/*
 * Switches a tab host between a membership view and a points view and styles the two tab headers
 * to match. The constructor and both header clicks go through setView. setView creates a fresh
 * child control on every switch, so any state held by the previous view is discarded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WpfAppTest.Common;

namespace WpfAppTest.Control.Member
{
    /// <summary>
    /// MemberControl.xaml 的交互逻辑
    /// </summary>
    public partial class MemberControl : System.Windows.Controls.UserControl
    {
        public MemberControl()
        {
            InitializeComponent();
            setView(1);
        }

        private void gdMember_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            setView(1);
        }

        private void gdPoint_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            setView(2);
        }

        /// <summary>
        /// 1 selects the member tab, and any other value selects points. The active header gets
        /// opaque white text and a white border background. The inactive one gets text at #B3 alpha
        /// (about 70%) and a fully transparent border background.
        /// </summary>
        private void setView(int type)
        {
            if (type == 1)
            {
                content.Content = new MemberVipControl();
                tbMember.Foreground = OftenUtils.GetColorBrush("#FFFFFF");
                brMember.Background = OftenUtils.GetColorBrush("#FFFFFF");
                tbPoint.Foreground = OftenUtils.GetColorBrush("#B3FFFFFF");
                brPoint.Background = OftenUtils.GetColorBrush("#00FFFFFF");
            }
            else
            {
                content.Content = new PointControl();
                tbMember.Foreground = OftenUtils.GetColorBrush("#B3FFFFFF");
                brMember.Background = OftenUtils.GetColorBrush("#00FFFFFF");
                tbPoint.Foreground = OftenUtils.GetColorBrush("#FFFFFF");
                brPoint.Background = OftenUtils.GetColorBrush("#FFFFFF");
            }
        }
    }
}
