/*
 * Gives two click targets, each opening a modal window, InviteStudyWindow or ReceiveWindow, with
 * ShowDialog; the control keeps no state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using WpfAppTest.study;

namespace WpfAppTest.Control
{
    /// <summary>
    /// PlayControl.xaml 的交互逻辑
    /// </summary>
    public partial class PlayControl : UserControl
    {
        public PlayControl()
        {
            InitializeComponent();
        }

        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //邀请学习
            new InviteStudyWindow().ShowDialog();
        }

        private void Border_MouseLeftButtonDown_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //收到学习
            new ReceiveWindow().ShowDialog();
        }
    }
}
