/*
 * Dialog offering two download targets and a copy-to-clipboard action; each of the three action
 * buttons also closes the window.
 */
using QRCoder;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using QualaRio.Utils;

namespace WpfAppTest.dialog
{
    /// <summary>
    /// DownloadSystemWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadSystemWindow : Window
    {
        public DownloadSystemWindow()
        {
            InitializeComponent();
        }

        private void Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // UseShellExecute is set so the target in Contants.DownloadX64 is opened by the
            // shell's default handler rather than started as a program file; the X86 button below
            // works the same way.
            new Process { StartInfo = new ProcessStartInfo(Contants.DownloadX64) { UseShellExecute = true } }.Start();
            this.Close();
        }

        private void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            new Process { StartInfo = new ProcessStartInfo(Contants.DownloadX86) { UseShellExecute = true } }.Start();
            this.Close();
        }

        private void Border_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            // Copies the customer service contact name to the clipboard; the toast is raised after
            // Close, so it appears without this window.
            ClipboardUtils.TrySetClipboardText("mellavan");
            this.Close();
            OftenUtils.ShowToast("复制客服微信成功");
        }
    }
}
