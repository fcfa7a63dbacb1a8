/*
 * Writes history entries to a PDF as plain text. Each entry gives its original text, its
 * translation and a blank line. Long texts are cut every 38 characters, and a new page starts when
 * a line would begin past the bottom margin.
 */
using FentaLia.SqliteBean;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace QualaRio.Utils
{
    /// <summary>
    /// 把同传记录（原文、译文）导出为 PDF
    /// </summary>
    public static class PdfExportUtil
    {
        /// <summary>
        /// This is a character count, not a measured width, so wide and narrow glyphs both break at
        /// 38 characters.
        /// </summary>
        private const int CharsPerLine = 38;
        private const double LineHeight = 20;
        private const double Margin = 40;

        public static void ExportTranslatePdf(string filePath, List<HistoryListBean> list)
        {
            // Lets PDFsharp resolve installed Windows fonts such as Microsoft YaHei, which Chinese
            // text needs.
            GlobalFontSettings.UseWindowsFontsUnderWindows = true;
            using var document = new PdfDocument();
            var font = new XFont("Microsoft YaHei", 12);
            PdfPage page = document.AddPage();
            XGraphics gfx = XGraphics.FromPdfPage(page);
            double y = Margin;
            foreach (var item in list)
            {
                foreach (string text in new[] { item.OriginalText, item.TranslateText, "" })
                {
                    // The i == 0 test lets an empty or null text still produce one blank line. For
                    // example, a 90-character text gives lines starting at 0, 38 and 76, of 38, 38
                    // and 14 characters.
                    for (int i = 0; i == 0 || i < (text ?? "").Length; i += CharsPerLine)
                    {
                        // The check runs before drawing. The old XGraphics must be disposed before
                        // a graphics object is made for the new page.
                        if (y > page.Height.Point - Margin)
                        {
                            gfx.Dispose();
                            page = document.AddPage();
                            gfx = XGraphics.FromPdfPage(page);
                            y = Margin;
                        }
                        string line = string.IsNullOrEmpty(text) ? "" : text.Substring(i, Math.Min(CharsPerLine, text.Length - i));
                        gfx.DrawString(line, font, XBrushes.Black, Margin, y);
                        y += LineHeight;
                    }
                }
            }
            gfx.Dispose();
            document.Save(filePath);
        }
    }
}
