// TEMPORARY build shim (removed when WpfAppTest/MainWindow comes into the build): it only
// breaks the compile cycle OftenUtils -> HttpUtils -> LoginWindow -> MainWindow -> every page.
namespace WpfAppTest
{
    public class MainWindow : System.Windows.Window
    {
        public MainWindow(bool isLoginView) { }
    }
}
