using System.Windows.Media;
using WpfAppTest.Model;

namespace FentaLia.Model
{
    /// <summary>
    /// 同传界面的一条原文/译文（文字变化时刷新界面），同 TranslateTextBean
    /// </summary>
    public class TranslateBean : TranslateTextBean
    {
        public TranslateBean(int id, string originalText, string translateText, int originalFontSize, int translateFontSize,
            Brush originalBrush, Brush translateBrush, bool isShowOriginal, bool isShowTranslate)
            : base(id, originalText, translateText, originalFontSize, translateFontSize, originalBrush, translateBrush, isShowOriginal, isShowTranslate)
        {
        }
    }
}
