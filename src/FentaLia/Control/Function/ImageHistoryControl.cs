/*
 * Lists every image translation record, newest first, by Name. Double-clicking a selected record
 * opens ImageResultWindow with its translated image, both texts, the original image path and the
 * language description.
 */
using System.Windows.Controls;
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using FentaLia.WindowXaml;

namespace FentaLia.Control.Function
{
    /// <summary>
    /// 图片翻译记录：双击一条打开其结果
    /// </summary>
    public class ImageHistoryControl : UserControl
    {
        public ImageHistoryControl()
        {
            var listView = new ListView { DisplayMemberPath = nameof(HistoryImageBean.Name) };
            // The records are read once here, so records added later appear only in a new control.
            listView.ItemsSource = HistoryImageManager.Instance.GetData();
            listView.MouseDoubleClick += (s, e) =>
            {
                if (listView.SelectedItem is HistoryImageBean bean)
                {
                    new ImageResultWindow(bean.TranslateImgBase, bean.OriginalText, bean.TranslateText, bean.OriginalImgPath, bean.LanDesc).Show();
                }
            };
            Content = listView;
        }
    }
}
