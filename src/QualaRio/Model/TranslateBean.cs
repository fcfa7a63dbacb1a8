using System.ComponentModel;
using System.Windows.Media;

namespace FentaLia.Model
{
    /// <summary>
    /// 同传界面的一条原文/译文（文字变化时刷新界面）
    /// </summary>
    public class TranslateBean : INotifyPropertyChanged
    {
        private string originalText;
        private string translateText;

        public TranslateBean(int id, string originalText, string translateText, int originalFontSize, int translateFontSize,
            Brush originalBrush, Brush translateBrush, bool isShowOriginal, bool isShowTranslate)
        {
            Id = id;
            this.originalText = originalText;
            this.translateText = translateText;
            OriginalFontSize = originalFontSize;
            TranslateFontSize = translateFontSize;
            OriginalBrush = originalBrush;
            TranslateBrush = translateBrush;
            IsShowOriginal = isShowOriginal;
            IsShowTranslate = isShowTranslate;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public int Id { get; set; }

        public string OriginalText
        {
            get => originalText;
            set { originalText = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(OriginalText))); }
        }

        public string TranslateText
        {
            get => translateText;
            set { translateText = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TranslateText))); }
        }

        public int OriginalFontSize { get; set; }
        public int TranslateFontSize { get; set; }
        public Brush OriginalBrush { get; set; }
        public Brush TranslateBrush { get; set; }
        public bool IsShowOriginal { get; set; }
        public bool IsShowTranslate { get; set; }
    }
}
