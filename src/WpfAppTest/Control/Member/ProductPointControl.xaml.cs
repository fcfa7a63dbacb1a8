/*
 * Shows a product card with a name and price, styled as selected or not at construction, and owned
 * by either a PointControl or an SsMemberWindow. A left click sends the card's index to that
 * owner's SetData.
 */
using System.Windows.Controls;
using System.Windows.Input;
using WpfAppTest.Common;

namespace WpfAppTest.Control.Member
{
    /// <summary>
    /// ProductPointControl.xaml 的交互逻辑
    /// </summary>
    public partial class ProductPointControl : UserControl
    {
        private readonly int pos;
        /// <summary>
        /// Only one of these two owners is set, depending on the constructor used.
        /// </summary>
        private readonly PointControl pointControl;
        private readonly SsMemberWindow ssMember;

        public ProductPointControl(string name, string price, bool isSelect, int pos, PointControl pointControl)
        {
            InitializeComponent();
            tbName.Text = name;
            tbPrice.Text = price;
            this.pos = pos;
            this.pointControl = pointControl;

            if (isSelect)
            {
                brBg.Background = OftenUtils.GetColorBrush("#FCF4E9");
                brBg.BorderBrush = OftenUtils.GetColorBrush("#DDB465");
            }
            else
            {
                brBg.Background = OftenUtils.GetColorBrush("#F9F9F9");
                brBg.BorderBrush = OftenUtils.GetColorBrush("#F9F9F9");
            }
        }

        public ProductPointControl(string name, string price, bool isSelect, int pos, SsMemberWindow ssMember)
        {
            InitializeComponent();
            tbName.Text = name;
            tbPrice.Text = price;
            this.pos = pos;
            this.ssMember = ssMember;

            if (isSelect)
            {
                brBg.Background = OftenUtils.GetColorBrush("#FCF4E9");
                brBg.BorderBrush = OftenUtils.GetColorBrush("#DDB465");
            }
            else
            {
                brBg.Background = OftenUtils.GetColorBrush("#F9F9F9");
                brBg.BorderBrush = OftenUtils.GetColorBrush("#F9F9F9");
            }
        }
        private void brBg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The PointControl owner takes precedence. The SsMemberWindow is notified only when no
            // PointControl was given, so each click reaches at most one owner.
            if (pointControl != null)
            {
                pointControl?.SetData(pos);
            }
            else
            {
                ssMember?.SetData(pos);
            }
        }
    }
}
