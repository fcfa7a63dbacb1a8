/*
 * Puts one loading overlay at a time on a host panel. Show removes any earlier overlay, adds a
 * translucent black layer with an indeterminate progress bar and text, and makes the host visible.
 * Hide removes the layer and forgets it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QualaRio.Control
{
    /// <summary>
    /// 加载遮罩：盖在页面的 LoadingGrid 上，Hide 时移除
    /// </summary>
    public static class LoadingOverlay
    {
        private static Panel? _host;
        private static UIElement? _overlay;

        public static void Show(Panel host, string text, int size = 30)
        {
            Hide();
            var panel = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            // size scales the bar: the default 30 gives a 90 by 6 bar.
            panel.Children.Add(new ProgressBar { IsIndeterminate = true, Width = size * 3, Height = size / 5.0 });
            panel.Children.Add(new TextBlock { Text = text, Foreground = Brushes.White, Margin = new Thickness(0, 8, 0, 0), HorizontalAlignment = HorizontalAlignment.Center });
            _overlay = new Border { Background = new SolidColorBrush(Color.FromArgb(0x66, 0, 0, 0)), Child = panel };
            _host = host;
            host.Children.Add(_overlay);
            // Hide does not reset this, so the host keeps its Visibility after the overlay is
            // removed.
            host.Visibility = Visibility.Visible;
        }

        public static void Hide()
        {
            if (_host != null && _overlay != null)
            {
                // Removal goes through the host's Dispatcher, so Hide can be called from a
                // background thread. Show touches the panel directly, so it must run on the UI
                // thread.
                _host.Dispatcher.Invoke(() => _host.Children.Remove(_overlay));
            }
            _host = null;
            _overlay = null;
        }
    }
}
