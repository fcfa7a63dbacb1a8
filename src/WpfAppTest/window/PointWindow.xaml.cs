/*
 * Small window that hosts a new PointControl as its content and closes when its image is
 * left-clicked.
 */
using System.Windows.Input;
using WpfAppTest.Control.Member;

namespace WpfAppTest.window
{
    /// <summary>
    /// PointWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PointWindow
    {
        public PointWindow()
        {
            InitializeComponent();
            content.Content = new PointControl();
        }
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
