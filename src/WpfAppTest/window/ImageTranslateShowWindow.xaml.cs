/*
 * Displays one image, loaded either from a URL or from base64 data depending on the isY flag given
 * to the constructor. A left click closes the window, and a right click saves a base64 image as a
 * PNG file.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using WpfAppTest.Common;
using FentaLia.Utils;

namespace WpfAppTest.window
{
    /// <summary>
    /// ImageTranslateShowWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ImageTranslateShowWindow : Window
    {

        private bool isY = false;
        /// <summary>
        /// Kept only in base64 mode so the right-click save can write the same data out again.
        /// </summary>
        private string base64;
        public ImageTranslateShowWindow(string url, bool isY)
        {
            InitializeComponent();
            this.isY = isY;
            if (isY)
            {
                igShow.Source = OftenUtils.GetImgBitmap(url);
            }
            else
            {
                base64 = url;
                showBase64(url);
            }
        }


        private void showBase64(string base64)
        {
            BitmapImage bitmapImage = new BitmapImage();
            using (var ms = new MemoryStream(Convert.FromBase64String(base64)))
            {
                bitmapImage.BeginInit();
                // OnLoad decodes the whole image during EndInit, which lets the MemoryStream be
                // disposed right after; invalid base64 makes FromBase64String throw
                // FormatException.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = ms;
                bitmapImage.EndInit();
            }

            igShow.Source = bitmapImage;
        }
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void igShow_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // URL-loaded images have no base64 data, so a right click does nothing for them.
            if (!isY)
            {
                if (string.IsNullOrEmpty(base64))
                {
                    return;
                }
                FileUtils.SaveBase64ToPngFile(base64);
            }

        }
    }
}
