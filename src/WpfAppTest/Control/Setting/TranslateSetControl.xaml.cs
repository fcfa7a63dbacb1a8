/*
 * Builds the translation settings view from its XAML and then calls getHigh. highKeyBeans and
 * superKeyBeans are lists of DefaultKeyBean, and high_cb_SelectionChanged and
 * super_cb_SelectionChanged handle the selection changes of the two combo boxes.
 */
using System.Collections.Generic;
using WpfAppTest.Common;
using FentaLia.Sqlite;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WpfAppTest.Model;

namespace WpfAppTest.Control.Setting
{
    /// <summary>
    /// TranslateSetControl.xaml 的交互逻辑
    /// </summary>
    public partial class TranslateSetControl : UserControl
    {
        public TranslateSetControl()
        {
            InitializeComponent(); 
            
            getHigh();
        }

        private List<DefaultKeyBean> highKeyBeans;

        List<DefaultKeyBean> superKeyBeans;

        private void getHigh()
        {
           
        }

        private void high_cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
           
        }

        private void super_cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }

    }
}
