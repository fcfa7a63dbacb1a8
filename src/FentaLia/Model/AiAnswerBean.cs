/*
 * A bindable line of an AI answer: the original and translated text, the font size, and whether
 * each part is shown. Every property except Id raises PropertyChanged with its own name when set,
 * so bound views update. Setting the same value raises the event again.
 */
using System.ComponentModel;

namespace FentaLia.Model
{
    /// <summary>
    /// AI回答列表的一项（原文、译文）
    /// </summary>
    public class AiAnswerBean : INotifyPropertyChanged
    {
        private string? originalText;
        private string? translateText;
        private int fontSize;
        private bool isVisibleOriginal;
        private bool isVisibleTranslate;

        /// <summary>
        /// Writes the backing fields directly, so building an item raises no change events.
        /// </summary>
        public AiAnswerBean(int id, string? originalText, string? translateText, int fontSize, bool isVisibleOriginal, bool isVisibleTranslate)
        {
            Id = id;
            this.originalText = originalText;
            this.translateText = translateText;
            this.fontSize = fontSize;
            this.isVisibleOriginal = isVisibleOriginal;
            this.isVisibleTranslate = isVisibleTranslate;
        }

        /// <summary>
        /// Plain auto-property, so changing Id later does not notify bindings.
        /// </summary>
        public int Id { get; set; }

        public string? OriginalText
        {
            get => originalText;
            set { originalText = value; OnPropertyChanged(nameof(OriginalText)); }
        }

        public string? TranslateText
        {
            get => translateText;
            set { translateText = value; OnPropertyChanged(nameof(TranslateText)); }
        }

        public int FontSize
        {
            get => fontSize;
            set { fontSize = value; OnPropertyChanged(nameof(FontSize)); }
        }

        public bool IsVisibleOriginal
        {
            get => isVisibleOriginal;
            set { isVisibleOriginal = value; OnPropertyChanged(nameof(IsVisibleOriginal)); }
        }

        public bool IsVisibleTranslate
        {
            get => isVisibleTranslate;
            set { isVisibleTranslate = value; OnPropertyChanged(nameof(IsVisibleTranslate)); }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Raised synchronously on the setter's thread. With no subscribers, nothing happens.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
