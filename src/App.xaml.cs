using System.Windows;
using WpfAppTest;
using WpfAppTest.Common;

namespace FentaLia
{
    /// <summary>
    /// The start: opens the login window or the main window (see Startup).
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            //IsCreateLogin 为 True 时打开登录窗口，登录后置为 False，之后直接打开主界面
            if (Convert.ToBoolean(SettingTagUtils.GetKeyValue(Config.IsCreateLogin)))
            {
                new LoginWindow().Show();
            }
            else
            {
                new MainWindow(false).Show();
            }
        }
    }
}
