/*
 * Keeps at most one topmost window open and shows an image loaded from a stored absolute URI
 * setting. ShowWindow either creates the window or brings the existing one forward. The static
 * field is set on creation and cleared on close, so the next call after closing builds a new
 * window.
 */
using System.Windows;
using System.Windows.Input;

namespace QualaRio.WindowXaml
{
    /// <summary>
    /// CustomerWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CustomerWindow : Window
    {

        private static CustomerWindow? _instance;


        /// <summary>
        /// 显示窗口,全局唯一
        /// </summary>
        public static void ShowWindow()
        {
            // IsLoaded is false once the window has been closed, and a closed WPF window cannot be
            // shown again, so a new one is built.
            if (_instance == null || !_instance.IsLoaded)
            {
                _instance = new CustomerWindow { Topmost = true };
                _instance.Show();
                return;
            }
            // Activate alone does not restore a minimized window, so the state is reset first.
            if (_instance.WindowState == WindowState.Minimized)
            {
                _instance.WindowState = WindowState.Normal;
            }
            _instance.Topmost = true;
            _instance.Activate();
        }

        public CustomerWindow()
        {
            InitializeComponent();
            // The empty default means no image is set; a non-empty value must be an absolute URI
            // or the Uri constructor throws.
            var QR = SOLVODEX_MEET.Utils.AppStorage.Instance.Get("WechatQr", "");
            if (!string.IsNullOrEmpty(QR))
            {
                var img = new System.Windows.Media.Imaging.BitmapImage();
                img.BeginInit();
                img.UriSource = new System.Uri(QR, System.UriKind.Absolute);
                // OnLoad reads the image fully during EndInit instead of on demand.
                img.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                img.EndInit();
                IgCode.Source = img;
            }
        }

        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);
            // Clearing the field makes the next ShowWindow call create a fresh window.
            _instance = null;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws if the left button is not pressed, and such errors are ignored.
                DragMove();
            }
            catch { }
        }

    }
}
