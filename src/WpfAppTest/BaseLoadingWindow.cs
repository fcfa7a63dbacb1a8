/*
 * A small borderless window shows a loading text while an awaited task runs. ShowAsync is the only
 * way to create it: it shows the window, awaits the action and closes the window in finally. The
 * window therefore also closes when the action throws, and the exception still reaches the caller.
 */
using System.Windows;
using System.Windows.Controls;

namespace WpfAppTest
{
    /// <summary>
    /// 加载框：执行异步任务期间显示“加载中...”，任务结束后关闭
    /// </summary>
    public class BaseLoadingWindow : Window
    {
        private BaseLoadingWindow()
        {
            Width = 160;
            Height = 80;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Content = new TextBlock
            {
                Text = "加载中...",
                FontSize = 14,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
        }

        public static async Task ShowAsync(Func<Task> action)
        {
            var loading = new BaseLoadingWindow();
            // Show, not ShowDialog, lets the caller go on to run the action. The window does not
            // block input to other windows.
            loading.Show();
            try
            {
                await action();
            }
            finally
            {
                loading.Close();
            }
        }
    }
}
