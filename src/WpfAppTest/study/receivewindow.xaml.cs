/*
 * Window that shows an image, read from settings under Config.QyWx, in igCode, and closes on its
 * button.
 */
using System.Windows;
using WpfAppTest.Common;

namespace WpfAppTest.study
{
    public partial class ReceiveWindow : Window
    {
        public ReceiveWindow()
        {
            InitializeComponent();
            string img = SettingTagUtils.GetKeyValue(Config.QyWx);
            igCode.Source = OftenUtils.GetImgBitmap(img);
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
