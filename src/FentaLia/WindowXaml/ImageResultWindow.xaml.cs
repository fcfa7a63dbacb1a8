/*
 * Shows the result of translating an image: the recognized text and its translation in two text
 * boxes, with buttons to copy either one. Further buttons open the source image from a file path
 * or the translated image from base64 data in a modal ShowImageWindow, or save the base64 image
 * through FileUtils. The constructor stores both image sources in fields that the button handlers
 * read later.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QualaRio.Utils;

namespace FentaLia.WindowXaml
{
    /// <summary>
    /// ImageResultWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ImageResultWindow : Window
    {
        string base64;
        string filePath;

        public ImageResultWindow(string base64, string originalText, string translateText,
            string filePath, string lanDesc)
        {
            InitializeComponent();
            this.base64 = base64;
            this.filePath = filePath;
            // Bare "\n" breaks are turned into Environment.NewLine here. The copy buttons read
            // Text back, so they copy the converted breaks.
            TbOriginal.Text = originalText.Replace("\n", Environment.NewLine);

            TbTranslate.Text = translateText.Replace("\n", Environment.NewLine);
        }

        /*** 关闭窗口 */
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /*** 复制原文 */
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            OftenUtlis.CopyText(TbOriginal.Text.ToString());
        }

        /*** 复制译文 */
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            OftenUtlis.CopyText(TbTranslate.Text.ToString());
        }

        /*** 查看原图 */
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            // A null or empty path means there is no source image, so the click does nothing.
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            // This handler passes true with a file path, and the translated-image handler passes
            // false with base64 data.
            var image = new ShowImageWindow(filePath, true);
            image.ShowDialog();
        }
        /*** 查看译图 */
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(base64))
            {
                return;
            }
            var image = new ShowImageWindow(base64, false);
            image.ShowDialog();
        }

        /*** 保存图片 */
        private async void Button_Click_5(object sender, RoutedEventArgs e)
        {
            // Without base64 data there is nothing to save, so the click does nothing.
            if (string.IsNullOrEmpty(base64))
            {
                return;
            }
            await FentaLia.Utils.FileUtils.Base64ToFile(base64);
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws InvalidOperationException if the left button is no longer pressed.
            // The empty catch keeps a quick click from crashing the window.
            try
            {
                DragMove();
            }
            catch { }
        }
    }
}
