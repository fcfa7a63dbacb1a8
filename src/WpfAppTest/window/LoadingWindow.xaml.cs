/*
 * Shows a waiting window that, once loaded, runs a callback on a thread-pool thread and closes
 * itself when the callback finishes or throws.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace WpfAppTest.window
{
    /// <summary>
    /// LoadingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingWindow : Window
    {
        private Action _Callback;

        /// <summary>
        /// Static, so it refers to the most recently constructed window; CloseWindow closes that
        /// one and clears it.
        /// </summary>
        private static LoadingWindow _Instance;
        private bool _completed;

        public LoadingWindow(Action callback)
        {
            InitializeComponent();
            _Callback = callback;
            _Instance = this;
            Loaded += WaitingBox_Loaded;
        }
        private void WaitingBox_Loaded(object sender, RoutedEventArgs e)
        {
            Task.Run(() =>
            {
                try
                {
                    _Callback();
                }
                finally
                {
                    // Set in finally so the window closes even when the callback throws; the
                    // exception then stays inside the discarded task.
                    _completed = true;
                    Dispatcher.Invoke(CloseWindow);
                }
            });
        }

        private void CloseWindow()
        {
            if (_completed && _Instance != null)
            {
                _Instance.Close();
                _Instance = null;
            }
        }
    }

}
