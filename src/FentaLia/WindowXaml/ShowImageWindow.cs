/*
 * Displays an image at its natural pixel size inside a scroll viewer. The image is loaded either
 * from a file through OftenUtlis.LoadBitmapNoLock or from base64 text.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using QualaRio.Utils;

namespace FentaLia.WindowXaml
{
    /// <summary>
    /// 查看图片：isPath 为 true 时是文件路径，否则是 base64
    /// </summary>
    public class ShowImageWindow : Window
    {
        public ShowImageWindow(string image, bool isPath)
        {
            Title = "查看图片";
            Width = 900;
            Height = 650;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            BitmapImage bitmap;
            if (isPath)
            {
                bitmap = OftenUtlis.LoadBitmapNoLock(image);
            }
            else
            {
                bitmap = new BitmapImage();
                bitmap.BeginInit();
                // OnLoad decodes the whole image during EndInit, so the bitmap does not depend on
                // reading the stream afterwards.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                // Text that is not valid base64 makes Convert.FromBase64String throw, and the
                // window is not built.
                bitmap.StreamSource = new MemoryStream(Convert.FromBase64String(image));
                bitmap.EndInit();
            }
            Content = new ScrollViewer
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                Content = new Image { Source = bitmap, Stretch = System.Windows.Media.Stretch.None }
            };
        }
    }
}
