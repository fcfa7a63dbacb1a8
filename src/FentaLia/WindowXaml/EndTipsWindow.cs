using System.Windows;
using System.Windows.Controls;

namespace FentaLia.WindowXaml
{
    /// <summary>
    /// 同传结束/余额不足的提示：确定后执行 onSure；type 1 时按钮为“去充值”
    /// </summary>
    public class EndTipsWindow : Window
    {
        public static EndTipsWindow? _instance;

        private readonly TextBlock tbLoading = new() { Text = "结束中...", Visibility = Visibility.Collapsed, Margin = new Thickness(0, 8, 0, 0) };

        private EndTipsWindow(bool isCancel, string tips, int type, Action onSure)
        {
            Title = "提示";
            Width = 320;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Topmost = true;
            var btSure = new Button { Content = type == 1 ? "去充值" : "确定", Width = 90, Margin = new Thickness(8, 0, 0, 0) };
            btSure.Click += (s, e) => onSure();
            var btCancel = new Button { Content = "取消", Width = 90, Visibility = isCancel ? Visibility.Visible : Visibility.Collapsed };
            btCancel.Click += (s, e) => Close();
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 16, 0, 0) };
            buttons.Children.Add(btCancel);
            buttons.Children.Add(btSure);
            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = tips, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(tbLoading);
            panel.Children.Add(buttons);
            Content = panel;
            Closed += (s, e) => { if (_instance == this) _instance = null; };
        }

        public static void ShowInstance(bool isCancel, string tips, int type, Action onSure)
        {
            _instance?.Close();
            _instance = new EndTipsWindow(isCancel, tips, type, onSure);
            _instance.Show();
        }

        public void ShowLoading()
        {
            tbLoading.Visibility = Visibility.Visible;
            IsEnabled = false;
        }

        public void HideLoading()
        {
            Close();
        }
    }
}
