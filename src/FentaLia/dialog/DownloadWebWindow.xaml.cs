/*
 * Modal dialog shown when the web view cannot be set up. Two buttons open download targets through
 * the shell, and a third copies a contact id to the clipboard and shows a toast. Each action
 * closes the dialog.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using QualaRio.Utils;

namespace FentaLia.dialog
{
    /// <summary>
    /// Interaction logic for DownloadWebWindow.xaml
    /// </summary>
    public partial class DownloadWebWindow : Window
    {
        public DownloadWebWindow()
        {
            InitializeComponent();
        }

        private void Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // UseShellExecute lets the system open the target with its default handler instead of
            // running it as an executable.
            Process.Start(new ProcessStartInfo { FileName = Contants.WebDownloadX64, UseShellExecute = true });
            Close();
        }

        private void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            Process.Start(new ProcessStartInfo { FileName = Contants.WebDownloadX86, UseShellExecute = true });
            Close();
        }

        private void Border_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            ClipboardUtils.TrySetClipboardText("demo_wechat");
            Close();
            // The toast is shown after Close, so it is displayed by the rest of the application.
            OftenUtils.ShowToast("复制客服微信成功");
        }
    }
}
