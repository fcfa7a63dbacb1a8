/*
 * Shows the given link as a 240-pixel QR code in a single window. ShowWindow first closes any
 * window it opened earlier, and HideWindow closes that window and forgets it.
 */
using System.Windows;
using System.Windows.Controls;
using QualaRio.Utils;

namespace FentaLia.WindowXaml
{
    /// <summary>
    /// 字幕分享的二维码（扫码观看）
    /// </summary>
    public class ShareCodeWindow : Window
    {
        private static ShareCodeWindow? _instance;

        public static void ShowWindow(string shareCodeUrl)
        {
            HideWindow();
            _instance = new ShareCodeWindow
            {
                Title = "扫码观看字幕",
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Content = new Image { Source = OftenUtlis.CreateQRCode(shareCodeUrl), Width = 240, Height = 240, Margin = new Thickness(16) }
            };
            _instance.Show();
        }

        public static void HideWindow()
        {
            _instance?.Close();
            // Clearing the field lets a later ShowWindow or HideWindow skip the window already
            // closed.
            _instance = null;
        }
    }
}
