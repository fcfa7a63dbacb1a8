/*
 * Loads the saved history entries for one key id into a rich-text editor. The user can toggle bold
 * or a yellow highlight on the current selection and export the whole document to a file. Data is
 * read on a background task, and the paragraphs are then built on the UI thread.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using FentaLia.Sqlite;

namespace FentaLia.window;

public partial class EditWindow : Window
{
    /// <summary>
    /// InitializeComponent must run first because InitData uses Editor. InitData is async void, so
    /// the constructor returns before the history has loaded and the paragraphs appear a moment
    /// later.
    /// </summary>
    public EditWindow(string keyId)
    {
        InitializeComponent();
        InitData(keyId);
    }

    /// <summary>
    /// After the await, execution resumes on the UI thread, so it can touch Editor directly.
    /// Existing blocks are cleared only when at least one entry came back, so a null or empty
    /// result leaves the editor's initial content in place.
    /// </summary>
    private async void InitData(string keyId)
    {
        var historyListBeans = new List<SqliteBean.HistoryListBean>();
        // The lambda replaces the empty list with whatever GetData returns, which may be null; the
        // pattern check below covers that case.
        await Task.Run(() => { historyListBeans = HistoryListManager.Instance.GetData(keyId); });
        if (historyListBeans is { Count: > 0 })
        {
            Editor.Document.Blocks.Clear();
            foreach (var historyListBean in historyListBeans)
            {
                // Each entry becomes one paragraph: the original text, a line break, the
                // translation and a trailing line break.
                var paragraph = new Paragraph();
                paragraph.Inlines.Add(new Run(historyListBean.OriginalText));
                paragraph.Inlines.Add(new LineBreak());
                paragraph.Inlines.Add(new Run(historyListBean.TranslateText));
                paragraph.Inlines.Add(new LineBreak());
                Editor.Document.Blocks.Add(paragraph);
            }
        }
    }

    /// <summary>
    /// When the selection mixes weights, GetPropertyValue returns UnsetValue rather than Bold, so a
    /// mixed selection becomes all bold. An empty selection is left unchanged.
    /// </summary>
    private void Bold_Click(object sender, RoutedEventArgs e)
    {
        var selection = Editor.Selection;
        if (!selection.IsEmpty)
        {
            var currentFontWeight = selection.GetPropertyValue(TextElement.FontWeightProperty);
            selection.ApplyPropertyValue(TextElement.FontWeightProperty,
                currentFontWeight.Equals(FontWeights.Bold) ? FontWeights.Normal : FontWeights.Bold);
        }
    }

    /// <summary>
    /// A selection that mixes backgrounds also reports UnsetValue and takes the yellow branch. The
    /// caret move and the focus below run even when nothing is selected.
    /// </summary>
    private void Highlight_Click(object sender, RoutedEventArgs e)
    {
        // 获取选中的文本范围
        var selection = Editor.Selection;

        // 如果选中的文本范围不为空
        if (!selection.IsEmpty)
        {
            // 获取当前文本的背景颜色
            var currentBackground = selection.GetPropertyValue(TextElement.BackgroundProperty);

            // 如果当前文本背景颜色已定义
            if (currentBackground != DependencyProperty.UnsetValue)
                if (currentBackground is SolidColorBrush { Color: var color } && color == Colors.Yellow)
                {
                    // 如果背景颜色为黄色，则将其改为透明
                    selection.ApplyPropertyValue(TextElement.BackgroundProperty, Brushes.Transparent);
                }
                else
                {
                    // 否则将背景颜色改为黄色
                    selection.ApplyPropertyValue(TextElement.BackgroundProperty, Brushes.Yellow);
                }
            else
                // 否则将背景颜色改为黄色
                selection.ApplyPropertyValue(TextElement.BackgroundProperty, Brushes.Yellow);
        }

        // 将光标置于文本的末尾
        Editor.CaretPosition = selection.End;
        // 聚焦到编辑器
        Editor.Focus();
    }

    /// <summary>
    /// ShowDialog returns a nullable bool, and only an explicit true exports. The success message
    /// follows the write, so an exception while saving leaves this handler before the message is
    /// shown.
    /// </summary>
    private void Save_Click(object sender, RoutedEventArgs e)
    {
        var saveFileDialog = new Microsoft.Win32.SaveFileDialog
        {
            Filter = "Word 文档 (*.doc)|*.doc", FileName = "导出内容"
        };
        if (saveFileDialog.ShowDialog() == true)
        {
            ExportRichTextToDoc(saveFileDialog.FileName);
            MessageBox.Show("导出成功！");
        }
    }

    /// <summary>
    /// The whole document, from ContentStart to ContentEnd, is written as RTF whatever extension
    /// was chosen. FileMode.Create overwrites an existing file.
    /// </summary>
    private void ExportRichTextToDoc(string filePath)
    {
        var textRange = new TextRange(Editor.Document.ContentStart, Editor.Document.ContentEnd);
        using (var fs = new FileStream(filePath, FileMode.Create))
        {
            textRange.Save(fs, DataFormats.Rtf);
        }
    }
}
