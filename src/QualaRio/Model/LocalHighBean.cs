/*
 * Recognition result holding the original text, its translation and an integer Type.
 */
namespace QualaRio.Model
{
    /// <summary>
    /// 高精识别结果（Type 0 为最终结果）
    /// </summary>
    public class LocalHighBean
    {
        public string Text { get; set; }
        public string translate_text { get; set; }
        public int Type { get; set; }
    }
}
