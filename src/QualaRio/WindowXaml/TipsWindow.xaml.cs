/*
 * Confirmation dialog showing the given message and button caption. The sure button invokes
 * OnSure, if it is set, and then closes. The other two buttons close without invoking it.
 */
using System.Windows;

namespace QualaRio.WindowXaml
{
    /// <summary>
    /// TipsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TipsWindow : Window
    {

        /// <summary>
        /// Must be set before the user presses the sure button, or that press only closes the
        /// window.
        /// </summary>
        public Action OnSure { get; set; }

        public TipsWindow(string Tips, string SureText)
        {
            InitializeComponent();
            TbTips.Text = Tips;
            BtSure.Content = SureText;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtSure_Click(object sender, RoutedEventArgs e)
        {
            OnSure?.Invoke();
            Close();
        }
    }
}
