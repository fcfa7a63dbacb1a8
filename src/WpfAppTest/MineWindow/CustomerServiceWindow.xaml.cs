using System.Windows;
using WpfAppTest.Common;

namespace WpfAppTest.MineWindow
{
    /// <summary>
    /// CustomerServiceWindow.xaml 的交互逻辑：显示企业微信客服二维码（LinkUs 中 ChatType 4 保存的地址）
    /// </summary>
    public partial class CustomerServiceWindow : Window
    {
        public CustomerServiceWindow()
        {
            InitializeComponent();
            string img = SettingTagUtils.GetKeyValue(Config.QyWx);
            if (!string.IsNullOrEmpty(img))
            {
                igCode.Source = OftenUtils.GetImgBitmap(img);
            }
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
