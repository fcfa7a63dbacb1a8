/*
 * Dialog for entering a new name. The sure button trims the input and rejects empty text, text
 * over 20 characters and any of / \ : ? " < > |. Each rejection shows a tip and leaves the dialog
 * open; otherwise the text goes to OnRename and the window closes. The cancel and other buttons
 * close without calling OnRename.
 */
using System.Text.RegularExpressions;
using System.Windows;
using QualaRio.Utils;

namespace QualaRio.WindowXaml
{
    /// <summary>
    /// RenameWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RenameWindow : Window
    {
        public Action<string> OnRename { get; set; }

        public RenameWindow()
        {
            InitializeComponent();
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
            string content = TbContent.Text.Trim();
            if (string.IsNullOrEmpty(content))
            {
                OftenUtlis.ShowTips("请输入内容后再修改！", 0, "");
                return;
            }
            // Length counts UTF-16 characters after trimming, so 20 Chinese characters still pass.
            if(content.Length > 20)
            {
                OftenUtlis.ShowTips("修改内容长度不能大于20", 0, "");
                return;
            }

            string pattern = @"[\/\\:\?""<>|]";
            if (Regex.IsMatch(content, pattern))
            {
                OftenUtlis.ShowTips("重命名不能包含这些符号：/ \\ : ? \" < > |", 0, "");
                return;
            }

            OnRename?.Invoke(content);
            Close();
        }
    }
}
