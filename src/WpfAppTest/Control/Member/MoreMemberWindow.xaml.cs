/*
 * Modal menu window that closes itself when its image is clicked. Clicking one of three borders
 * opens HighMemberWindow, ScreenMemberWindow or DiamondMemberWindow as a modal dialog, and each
 * handler waits until that dialog closes.
 */
using System.Windows;
using System.Windows.Input;

namespace WpfAppTest.Control.Member
{
    /// <summary>
    /// MoreMemberWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MoreMemberWindow : Window
    {
        public MoreMemberWindow()
        {
            InitializeComponent();
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            new HighMemberWindow().ShowDialog();
        }

        private void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            new ScreenMemberWindow().ShowDialog();
        }

        private void Border_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            new DiamondMemberWindow().ShowDialog();
        }
    }
}
