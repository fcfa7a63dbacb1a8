/*
 * Shows saved history records in a WPF list and lets the user view, export, rename, delete, search
 * and request an AI summary for each record. Records are loaded on a background thread and copied
 * into one observable collection that the list view is bound to. Each row action reads the record
 * key from the clicked TextBlock's DataContext, then finds the rest of that record's fields by
 * scanning the loaded collection. Delete and rename write through HistoryManager and then reload
 * the full list, while search swaps the collection's contents for keyword matches.
 */
using FentaLia.dialog;
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using FentaLia.window;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WpfAppTest.Common;

namespace WpfAppTest.Control.Setting
{
    /// <summary>
    /// CaptionsControl.xaml 的交互逻辑
    /// </summary>
    public partial class CaptionsControl : System.Windows.Controls.UserControl
    {
        #region 变量

        /// <summary>
        /// Assigned once as the list view's ItemsSource, so every load clears and refills this same
        /// instance instead of replacing it, which keeps the binding live.
        /// </summary>
        private ObservableCollection<HistoryBean> HistoryBeans = new();


        #endregion

        public CaptionsControl()
        {
            InitializeComponent();
            // The binding is set before InitData, so records show up as they are added.
            listView.ItemsSource = HistoryBeans;
            InitData();
        }

        /// <summary>
        /// Because this is async void, callers cannot await it: the list is cleared at once, the
        /// query runs on the thread pool, and the adds run after the await on the UI thread. A null
        /// or empty result leaves the list empty.
        /// </summary>
        public async void InitData()
        {
            HistoryBeans.Clear();
            List<HistoryBean>? historyBeans = null;
            await Task.Run(() =>
            {
                historyBeans = HistoryManager.Instance.GetData();
            });
            if (null != historyBeans && historyBeans.Count > 0)
            {
                foreach (HistoryBean historyBean in historyBeans)
                {
                    HistoryBeans.Add(historyBean);
                }
            }
        }

        /// <summary>
        /// Scans the loaded records in order and returns the first match by KeyId, or an empty
        /// string when none matches. The key may be absent if the list has changed since the row
        /// was drawn.
        /// </summary>
        private string GetName(string keyId)
        {
            string m = "";
            if (null != HistoryBeans && HistoryBeans.Count > 0)
            {
                foreach (HistoryBean item in HistoryBeans)
                {
                    if (null != item && item.KeyId.Equals(keyId))
                    {
                        m = item.Name;
                        break;
                    }
                }
            }
            return m;
        }

        /// <summary>
        /// Same scan as GetName, but -1 means no match, so callers get -1 rather than a real type
        /// for an unknown key.
        /// </summary>
        private Int32 GetType(string keyId)
        {
            Int32 m = -1;
            if (null != HistoryBeans && HistoryBeans.Count > 0)
            {
                foreach (HistoryBean item in HistoryBeans)
                {
                    if (null != item && item.KeyId.Equals(keyId))
                    {
                        m = item.Type;
                        break;
                    }
                }
            }
            return m;
        }

        private string GetAudioPath(string keyId)
        {
            string m = "";
            if (null != HistoryBeans && HistoryBeans.Count > 0)
            {
                foreach (HistoryBean item in HistoryBeans)
                {
                    if (null != item && item.KeyId.Equals(keyId))
                    {
                        m = item.AudioFilePath;
                        break;
                    }
                }
            }
            return m;
        }

        private string GetTotalTime(string keyId)
        {
            string m = "";
            if (null != HistoryBeans && HistoryBeans.Count > 0)
            {
                foreach (HistoryBean item in HistoryBeans)
                {
                    if (null != item && item.KeyId.Equals(keyId))
                    {
                        m = item.TotalTime;
                        break;
                    }
                }
            }
            return m;
        }

        /// <summary>
        /// 查看
        /// </summary>
        private async void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock textBlock = (TextBlock)sender;
            // The row's DataContext is used as the record key through its string form.
            string keyId = ((object)textBlock.DataContext).ToString();
            string audioFilePath = GetAudioPath(keyId);
            // The type and audio path come from the loaded list, so an unknown key yields -1 and
            // an empty path.
            HistoryWindow historyWindow = new(GetType(keyId), keyId, audioFilePath);
            historyWindow.ShowDialog();
        }

        /// <summary>
        /// 导出
        /// </summary>
        private void TextBlock_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            TextBlock textBlock = (TextBlock)sender;
            string keyId = ((object)textBlock.DataContext).ToString();
            string name = GetName(keyId);
            string audioFilePath = GetAudioPath(keyId);
            ExportDialog historyWindow = new(GetType(keyId), keyId, name, audioFilePath);
            historyWindow.ShowDialog();
        }

        private async void TextBlock_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            TextBlock textBlock = (TextBlock)sender;
            string keyId = ((object)textBlock.DataContext).ToString();
            // The record and its list entries are both deleted before the log entry is written.
            // InitData is not awaited, so the toast can appear before the reload finishes, and the
            // reload shows all records even if a search was active.
            await HistoryManager.Instance.DeleteData(keyId);
            await HistoryListManager.Instance.DeleteData(keyId);
            OftenUtils.InsertLog("用户操作", "删除记录" + keyId);
            InitData();
            OftenUtils.ShowToast("删除成功");
        }

        /// <summary>
        /// 修改名字
        /// </summary>
        private void TextBlock_MouseLeftButtonDown_3(object sender, MouseButtonEventArgs e)
        {
            TextBlock textBlock = (TextBlock)sender;
            string keyId = ((object)textBlock.DataContext).ToString();
            ModifyNameWindow modifyNameWindow = new ModifyNameWindow(this, keyId);
            modifyNameWindow.ShowDialog();
        }

        public async void modifyName(string keyId, string name)
        {
            await HistoryManager.Instance.ModifyName(keyId, name);
            // After the rename the full list is reloaded, which also drops any active search
            // filter.
            InitData();
        }

        /// <summary>
        /// 搜索历史记录
        /// </summary>
        private async Task SearchData()
        {
            // Text that is only whitespace trims to empty, so it falls through to reloading every
            // record.
            string key = TbSearch.Text.Trim();
            if (!string.IsNullOrEmpty(key))
            {
                HistoryBeans.Clear();
                List<HistoryBean>? historyBeans = null;
                await Task.Run(() =>
                {
                    historyBeans = HistoryManager.Instance.GetDataByKey(key);
                });
                if (null != historyBeans && historyBeans.Count > 0)
                {
                    foreach (HistoryBean historyBean in historyBeans)
                    {
                        HistoryBeans.Add(historyBean);
                    }
                }
            }
            else
            {
                InitData();
            }
        }

        private async void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Only Enter starts a search; other keys do nothing here.
                await SearchData();
            }
        }

        private async void TextBlock_MouseLeftButtonDown_4(object sender, MouseButtonEventArgs e)
        {
            await SearchData();
        }

        private void TextBlock_MouseLeftButtonDown_5(object sender, MouseButtonEventArgs e)
        {
            // Clearing the box and reloading returns the list to its unfiltered state.
            TbSearch.Text = "";
            InitData();
        }

        private async void TextBlock_MouseLeftButtonDown_6(object sender, MouseButtonEventArgs e)
        {
            // The checks run in order: login, balance, record type, then non-empty content. Each
            // failure shows its own toast and stops before any window opens.
            if (!await OftenUtils.IsLoginAsync())
            {
                OftenUtils.ShowToast("请先登录");
                return;
            }

            if (!await OftenUtils.IsHaveMoney(6))
            {
                OftenUtils.ShowToast("余额不足，请充值");
                return;
            }

            TextBlock textBlock = (TextBlock)sender;
            string keyId = ((object)textBlock.DataContext).ToString();
            // Records whose type equals Config.DoubleType are refused before their entries are
            // queried.
            if (GetType(keyId) == Config.DoubleType)
            {
                OftenUtils.ShowToast("该功能记录暂不支持AI总结");
                return;
            }

            // The total time is read from the loaded list, so it is an empty string if the key is
            // not found.
            string totalTime = GetTotalTime(keyId);
            List<HistoryListBean>? historyListBeans = null;
            await Task.Run(() =>
            {
                historyListBeans = HistoryListManager.Instance.GetData(keyId);
            });
            // The AI window opens only when the record has at least one list entry. Null or empty
            // results only show a toast.
            if (null != historyListBeans && historyListBeans.Count > 0)
            {
                AiWindow aiWindow = new AiWindow(keyId, totalTime, historyListBeans);
                aiWindow.ShowDialog();
            }
            else
            {
                OftenUtils.ShowToast("该记录为空，无法使用ai总结");
            }
        }

    }
}
