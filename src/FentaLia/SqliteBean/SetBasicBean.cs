/*
 * Basic sound and caption settings as integer codes: microphone flag, font size, caption mode,
 * default rows, background and the two text colours.
 */
namespace FentaLia.SqliteBean
{
    /// <summary>
    /// 基础设置（声音、字幕）
    /// </summary>
    public class SetBasicBean
    {
        public int IsMic { get; set; }
        public int FontSize { get; set; }
        public int CaptionsType { get; set; }
        public int DefaultRow { get; set; }
        public int DefaultBackroud { get; set; }
        public int OriginalColor { get; set; }
        public int TranslationColor { get; set; }
    }
}
