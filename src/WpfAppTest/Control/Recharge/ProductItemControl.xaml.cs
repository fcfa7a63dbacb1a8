/*
 * A selectable package tile built by PointControl. It draws itself highlighted or plain from
 * isSelect and reports clicks to its owning PointControl by position, and that control then
 * rebuilds every tile, this one included.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WpfAppTest.Control.Recharge
{
    /// <summary>
    /// ProductItemControl.xaml 的交互逻辑
    /// </summary>
    public partial class ProductItemControl : System.Windows.Controls.UserControl
    {
        private PointControl control;
        private int position;

        public ProductItemControl(string name, string desc, bool? isSelect, int position,PointControl control)
        {
            InitializeComponent();
            this.control = control;
            this.position = position;
            // The name block receives desc and the desc block receives name, so with
            // PointControl's arguments the name shows points such as "100点" and the desc shows a
            // price such as "10元".
            this.name.Text = desc;
            
            this.desc.Text = name;
            // A highlighted tile gets a translucent tint with a solid border of the same hue; an
            // unselected tile gets a white background and a translucent black border.
            if (isSelect.Value)
            {
                boder.Background= Common.OftenUtils.GetColorBrush("#1AFFC27B");
                boder.BorderBrush=Common.OftenUtils.GetColorBrush("#FFC27B");
            }
            else
            {
                boder.Background =Common.OftenUtils.GetColorBrush("#ffffff");
                boder.BorderBrush= Common.OftenUtils.GetColorBrush("#4D000000");
            }
        }

        private void boder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            control.clickView(position);

        }
    }
}
