/*
 * Dialog that renames the CaptionsControl entry identified by keyId. The Confirm handler checks
 * the text, and on any failure it shows a toast and leaves the dialog open. Once all checks pass,
 * it passes the new name back and closes.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using WpfAppTest.Common;
using WpfAppTest.Control.Setting;

namespace FentaLia.dialog
{
    /// <summary>
    /// Interaction logic for ModifyNameWindow.xaml
    /// </summary>
    public partial class ModifyNameWindow : Window
    {
        private CaptionsControl? captionsControl;
        private string keyId;
        public ModifyNameWindow(CaptionsControl captionsControl, string keyId)
        {
            InitializeComponent();
            this.captionsControl = captionsControl;
            this.keyId = keyId;
        }

        private void igClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string content = name.Text;
            if (string.IsNullOrEmpty(content))
            {
                OftenUtils.ShowToast("请输入内容后再修改！");
                return;
            }

            // Length counts UTF-16 characters, so "abcdefgh" is accepted and "abcdefghi" is
            // rejected.
            if (content.Length > 8)
            {
                OftenUtils.ShowToast("修改内容长度不能大于8");
                return;
            }
            // A character class matching any one of / \ : ? " < > |, characters that are not
            // allowed in Windows file names.
            string pattern = @"[\/\\:\?""<>|]";//校验的内容
            if (Regex.IsMatch(content, pattern))
            {
                OftenUtils.ShowToast("重命名不能包含这些符号：/ \\ : ? \" < > |");
                return;
            }
            // The null-conditional call still closes the dialog when no control was given.
            captionsControl?.modifyName(keyId, content);
            Close();
        }
    }
}
