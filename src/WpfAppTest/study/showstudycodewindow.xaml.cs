/*
 * Dialog that displays a study code and, on confirm, copies it to the clipboard, closes, then
 * shows a toast.
 */
using System.Windows;
using System.Windows.Input;
using WpfAppTest.Common;
using QualaRio.Utils;

namespace WpfAppTest.study
{
    public partial class ShowStudyCodeWindow : Window
    {
        public ShowStudyCodeWindow(string studyCode)
        {
            InitializeComponent();
            // this. selects the named element from the markup rather than the constructor
            // parameter of the same name.
            this.studyCode.Text = studyCode;
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void brSure_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ClipboardUtils.TrySetClipboardText(studyCode.Text);
            this.Close();
            OftenUtils.ShowToast("复制成功");
        }
    }
}
