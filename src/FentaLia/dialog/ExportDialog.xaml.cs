/*
 * Offers two exports for one record. Text export opens an EditWindow for the record's keyId. Audio
 * export passes the stored wav path to FileUtils.SaveWavHistorty.
 */
using System.IO;
using System.Windows;
using System.Windows.Input;
using FentaLia.Utils;
using FentaLia.window;
using WpfAppTest.Common;

namespace FentaLia.dialog
{
    /// <summary>
    /// 导出一条记录：文字（在编辑窗口里编辑后导出为文档）或录音（wav）
    /// </summary>
    public partial class ExportDialog : Window
    {
        private readonly string keyId;
        private readonly string audioFilePath;

        public ExportDialog(int type, string keyId, string name, string audioFilePath)
        {
            InitializeComponent();
            this.keyId = keyId;
            this.audioFilePath = audioFilePath;
            TbName.Text = name;
        }

        private void Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void Text_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Closes this dialog first, then blocks on the edit window until that window is
            // closed.
            Close();
            new EditWindow(keyId).ShowDialog();
        }

        private void Audio_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // With an empty path or no file on disk, the dialog stays open and only shows a toast.
            if (string.IsNullOrEmpty(audioFilePath) || !File.Exists(audioFilePath))
            {
                OftenUtils.ShowToast("该记录没有录音文件");
                return;
            }
            Close();
            FileUtils.SaveWavHistorty(audioFilePath);
        }
    }
}
