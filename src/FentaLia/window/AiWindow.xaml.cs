/*
 * Shows an AI summary window for one record. It looks up a stored summary by keyId and hosts
 * either a tips control or a result control that needs only the key. The tips control also
 * receives the total time, the history list and the window itself.
 */
using FentaLia.Control.Ai;
using FentaLia.SqliteBean;
using System.Collections.Generic;
using System.Windows;

namespace FentaLia.window
{
    /// <summary>
    /// AiWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AiWindow : Window
    {
        private List<HistoryListBean> historyListBeans;
        private string keyId, totalTime;

        public AiWindow(string keyId, string totalTime, List<HistoryListBean> historyListBeans)
        {
            InitializeComponent();
            this.keyId = keyId;
            this.totalTime = totalTime;
            this.historyListBeans = historyListBeans;
            InitView();
        }

        /// <summary>
        /// 如果已经存在了摘要的话,
        /// 那么久直接加载UI
        /// 没有的话优先生成然后再加载UI
        /// </summary>
        public void InitView()
        {
            string json = Sqlite.AiSummaryManager.Instance.GetRecordById(keyId);
            // A null or empty JSON result means no summary is stored yet, so the tips control is
            // shown instead of the result.
            if (string.IsNullOrEmpty(json))
            {
                Content.Content = new AiTipsControl(keyId, totalTime, historyListBeans, this);
            }
            else
            {
                Content.Content = new AiResultControl(keyId);
            }
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes directly, with no check on the hosted control.
            this.Close();
        }
    }
}
