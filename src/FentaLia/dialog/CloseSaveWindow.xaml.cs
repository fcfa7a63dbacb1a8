/*
 * Modal yes/no dialog shown when closing during an interview. Its owner is the calling window.
 */
using System.Windows;
using System.Windows.Input;

namespace FentaLia.dialog
{
    /// <summary>
    /// 面试进行中关闭时的确认弹窗：确定后结束面试并保存记录
    /// </summary>
    public partial class CloseSaveWindow : Window
    {
        public CloseSaveWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 弹出确认框，返回是否结束并保存
        /// </summary>
        public static bool Show(Window owner)
        {
            CloseSaveWindow closeSaveWindow = new() { Owner = owner };
            // Setting DialogResult in either handler closes the dialog. Closing it any other way
            // leaves false or null, so only the confirm button makes this return true.
            return closeSaveWindow.ShowDialog() == true;
        }

        private void BrCancel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DialogResult = false;
        }

        private void BrSure_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DialogResult = true;
        }
    }
}
