/*
 * Shows a payment tip and, on confirm, opens the payment code window for the stored order and buy
 * type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WpfAppTest.dialog
{
    /// <summary>
    /// PayTipsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PayTipsWindow : Window
    {
        /// <summary>
        /// Kept from the constructor only to be passed on to PayCodeWindow.
        /// </summary>
        private string orderNo;
        private int buyType;
        public PayTipsWindow(string tips,string orderNo,int buyType)
        {
            InitializeComponent();
            this.tips.Text = tips;
            this.orderNo = orderNo;
            this.buyType = buyType;
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var payWindow = new PayCodeWindow(orderNo,buyType);
            // ShowDialog blocks until the payment window closes, so this tip window closes only
            // afterwards.
            payWindow.ShowDialog();
            this.Close();
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
