/*
 * Shows one of two tutorial images from the image folder under the application base directory:
 * doc.png when type is 0, and screen.png for any other value. The close button closes the window.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace WpfAppTest.window
{
    /// <summary>
    /// TutorialWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TutorialWindow : Window
    {
        private string path;

        public TutorialWindow(int type)
        {
            InitializeComponent();

            if (type == 0)
            {
                path = AppDomain.CurrentDomain.BaseDirectory + @"/image/doc.png";
            }
            else
            {
                path = AppDomain.CurrentDomain.BaseDirectory + @"/image/screen.png";
            }
            show_image.Source = new BitmapImage(new Uri(path));
        }

        private void close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
