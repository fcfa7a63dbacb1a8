/*
 * One row of translation output for binding. Only OriginalText and TranslateText raise
 * PropertyChanged, so text can be updated live while recognition runs. Font sizes, brushes,
 * visibility flags and Id are plain properties, so later changes to them reach the view only if it
 * is rebound.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace WpfAppTest.Model
{
    /// <summary>
    /// 翻译列表的一条：原文、译文、字号、颜色、显示与否（识别中会不断更新原文和译文）
    /// </summary>
    public class TranslateTextBean : INotifyPropertyChanged
    {
        private string originalText;
        private string translateText;

        /// <summary>
        /// A shorter form for rows without an id; it sets Id to 0.
        /// </summary>
        public TranslateTextBean(string originalText, string translateText, int fontSize, int translateFontSize, Brush originalBrush, Brush translateBrush, bool isVisibleOriginal, bool isVisibleTranslate)
            : this(0, originalText, translateText, fontSize, translateFontSize, originalBrush, translateBrush, isVisibleOriginal, isVisibleTranslate)
        {
        }

        public TranslateTextBean(int id, string originalText, string translateText, int fontSize, int translateFontSize, Brush originalBrush, Brush translateBrush, bool isVisibleOriginal, bool isVisibleTranslate)
        {
            Id = id;
            // The backing fields are set directly, so construction raises no change events.
            this.originalText = originalText;
            this.translateText = translateText;
            FontSize = fontSize;
            TranslateFontSize = translateFontSize;
            OriginalBrush = originalBrush;
            TranslateBrush = translateBrush;
            IsVisibleOriginal = isVisibleOriginal;
            IsVisibleTranslate = isVisibleTranslate;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public int Id { get; set; }

        public string OriginalText
        {
            get => originalText;
            // The event is raised on every set, even when the value is unchanged, and
            // TranslateText behaves the same way.
            set { originalText = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(OriginalText))); }
        }

        public string TranslateText
        {
            get => translateText;
            set { translateText = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TranslateText))); }
        }

        public int FontSize { get; set; }

        public int TranslateFontSize { get; set; }

        public Brush OriginalBrush { get; set; }

        public Brush TranslateBrush { get; set; }

        public bool IsVisibleOriginal { get; set; }

        public bool IsVisibleTranslate { get; set; }
    }
}
