/*
 * Shared non-modal tip window kept on top of other windows; callers reach it through Instance and
 * then call one of the ShowDialog overloads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WpfAppTest.dialog
{
    /// <summary>
    /// TipsDialog.xaml 的交互逻辑
    /// </summary>
    public partial class TipsDialog : Window
    {
        private TipsDialog()
        {
            InitializeComponent();
        }
        private static TipsDialog instance;
        public static TipsDialog Instance
        {
            get
            {
                // A WPF window cannot be shown again after Close, so a new one is made whenever
                // the last is gone or not visible; a visible one is reused and its text replaced.
                if (instance == null || !instance.IsVisible)
                {
                    instance = new TipsDialog();
                }
                return instance;
            }
        }

        public void ShowDialog(string tips)
        {
            tbTips.Text = tips;
            this.Topmost = true;
            this.Show();
        }

        /// <summary>
        /// Same as the one-argument overload but sets Owner first; both use Show, so neither blocks
        /// the caller.
        /// </summary>
        public void ShowDialog(string tips, Window owner)
        {
            this.Owner = owner;
            tbTips.Text = tips;
            this.Topmost = true;
            this.Show();
        }

        private void Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
        
    }
}
