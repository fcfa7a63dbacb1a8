/*
 * Holds one image translation history entry: the source image path and the translated image,
 * stored both as a base64 string and as a BitmapImage for list display. It also holds the original
 * and translated text, a language description and a time.
 */
using System.Windows.Media.Imaging;

namespace FentaLia.SqliteBean
{
    /// <summary>
    /// 图片翻译历史记录, TranslateImg 为列表显示用的译图
    /// </summary>
    public class HistoryImageBean
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Time { get; set; }
        public string LanDesc { get; set; }
        public string OriginalImgPath { get; set; }
        public string TranslateImgBase { get; set; }
        public BitmapImage TranslateImg { get; set; }
        public string OriginalText { get; set; }
        public string TranslateText { get; set; }

        public HistoryImageBean()
        {
        }

        /// <summary>
        /// Fills every property except TranslateImgBase, which stays null unless it is set
        /// separately.
        /// </summary>
        public HistoryImageBean(int id, string name, string time, string lanDesc, string originalImgPath, BitmapImage translateImg, string originalText, string translateText)
        {
            Id = id;
            Name = name;
            Time = time;
            LanDesc = lanDesc;
            OriginalImgPath = originalImgPath;
            TranslateImg = translateImg;
            OriginalText = originalText;
            TranslateText = translateText;
        }
    }
}
