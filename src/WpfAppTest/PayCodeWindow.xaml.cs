using System.Windows;
using System.Windows.Controls;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;

namespace WpfAppTest
{
    /// <summary>
    /// PayCodeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PayCodeWindow : Window
    {
    }
    

}
