/*
 * Lists the History records whose Type equals the given feature number and shows each Name. The
 * filter runs in memory after every record is loaded, and the newest-first order is kept.
 */
using System.Windows.Controls;
using FentaLia.Sqlite;
using FentaLia.SqliteBean;

namespace FentaLia.Control.Tscy
{
    /// <summary>
    /// 某功能的同传记录列表
    /// </summary>
    public class TscyRecordControl : UserControl
    {
        public TscyRecordControl(int type)
        {
            Content = new ListView
            {
                DisplayMemberPath = nameof(HistoryBean.Name),
                ItemsSource = HistoryManager.Instance.GetData().Where(i => i.Type == type).ToList()
            };
        }
    }
}
