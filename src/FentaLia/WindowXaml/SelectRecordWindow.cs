/*
 * Lists history records by Name; the list is loaded from HistoryManager once, when the window is
 * built.
 */
using System.Windows;
using System.Windows.Controls;
using FentaLia.Sqlite;
using FentaLia.SqliteBean;

namespace FentaLia.WindowXaml
{
    /// <summary>
    /// 选择一条同传记录（双击选中）
    /// </summary>
    public class SelectRecordWindow : Window
    {
        public event Action<string, int, string>? OnClicked;

        public SelectRecordWindow()
        {
            Title = "选择记录";
            Width = 360;
            Height = 480;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            var listView = new ListView { DisplayMemberPath = nameof(HistoryBean.Name), ItemsSource = HistoryManager.Instance.GetData() };
            listView.MouseDoubleClick += (s, e) =>
            {
                // Double-clicking with no selected item does nothing. With one selected, the
                // window closes before OnClicked receives its KeyId, Type and Name.
                if (listView.SelectedItem is HistoryBean bean)
                {
                    Close();
                    OnClicked?.Invoke(bean.KeyId, bean.Type, bean.Name);
                }
            };
            Content = listView;
        }
    }
}
