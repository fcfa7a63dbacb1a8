/*
 * Shows a rubber-band selection on a canvas and can save the selected area as a PNG. A left press
 * starts a zero-size rectangle at the pointer. Moving with the button held resizes it in any
 * direction and shows its position and size in desc. SaveSnippedImage takes the rectangle's Margin
 * and size as bounds, copies those screen pixels into a bitmap, converts it to a WPF image, and
 * writes it to a file chosen in a save dialog.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WpfAppTest.window
{
    /// <summary>
    /// TestWindow1.xaml 的交互逻辑
    /// </summary>
    public partial class TestWindow1 : Window
    {
        private System.Windows.Point startPoint;
        public TestWindow1()
        {
            InitializeComponent();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // The press point is relative to the canvas; every later Margin value uses the
                // same origin.
                startPoint = e.GetPosition(canvas);
                selectionRect.Visibility = Visibility.Visible;
                selectionRect.Width = 0;
                selectionRect.Height = 0;
                selectionRect.Margin = new Thickness(startPoint.X, startPoint.Y, 0, 0);
            }
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var currentPoint = e.GetPosition(canvas);
                // Abs and Min let the drag go in any direction, so the Margin always holds the
                // top-left corner.
                var width = Math.Abs(currentPoint.X - startPoint.X);
                var height = Math.Abs(currentPoint.Y - startPoint.Y);
                double x = Math.Min(startPoint.X, currentPoint.X);
                double y = Math.Min(startPoint.Y, currentPoint.Y);

                selectionRect.Width = width;
                selectionRect.Height = height;
                selectionRect.Margin = new Thickness(x, y, 0, 0);
                // This shows the normalized left, top, width and height after every move.
                desc.Text = "x:" + selectionRect.Margin.Left.ToString() + "y:" + selectionRect.Margin.Top.ToString() + "宽度：" + selectionRect.Width.ToString() + "高度：" + selectionRect.Height.ToString();
            }
        }

        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (selectionRect.Width > 0 && selectionRect.Height > 0)
                {
                    // Converts the rectangle's corner into window coordinates; the values stay in
                    // locals only.
                    Point topLeft = selectionRect.TranslatePoint(new System.Windows.Point(0, 0), this);
                    var X = topLeft.X;
                    var Y = topLeft.Y;
                    var width = selectionRect.Width;
                    var height = selectionRect.Height;
                }
            }
        }

        private void SaveSnippedImage()
        {
            // 捕获矩形选择区域的图像
            Rect bounds = new Rect(
                selectionRect.Margin.Left,
                selectionRect.Margin.Top,
                selectionRect.Width,
                selectionRect.Height
            );

            var snippedImage = CaptureScreen(bounds);

            // 将其保存为PNG格式的图像文件
            var dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "Png files (*.png)|*.png";
            var result = dlg.ShowDialog();

            // ShowDialog returns null or false when cancelled, and only true leads to writing the
            // file.
            if (result == true)
            {
                SaveToPng(snippedImage, dlg.FileName);
            }
        }

        private System.Windows.Media.Imaging.BitmapSource CaptureScreen(Rect bounds)
        {
            using (var bitmap = new System.Drawing.Bitmap((int)bounds.Width, (int)bounds.Height))
            {
                using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    // The bounds are truncated to integers; screen pixels from Left and Top are
                    // copied to the bitmap's origin.
                    graphics.CopyFromScreen((int)bounds.Left, (int)bounds.Top, 0, 0, bitmap.Size);
                }

                // Int32Rect.Empty converts the whole bitmap, and FromWidthAndHeight keeps its
                // pixel size.
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    bitmap.GetHbitmap(),
                    IntPtr.Zero,
                    Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(bitmap.Width, bitmap.Height));
            }
        }

        private void SaveToPng(System.Windows.Media.Imaging.BitmapSource bitmapSource, string filename)
        {
            // FileMode.Create overwrites any existing file at the chosen path.
            using (var fileStream = new System.IO.FileStream(filename, System.IO.FileMode.Create))
            {
                var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmapSource));
                encoder.Save(fileStream);
            }
        }

    }
}
