/*
 * Display settings for one side of a live meeting, mostly as integer codes: font size, caption
 * mode, default rows, background, original and translation colours, arrangement, and a Spokesman
 * string.
 */
namespace FentaLia.SqliteBean
{
    /// <summary>
    /// 直播会议一侧的显示设置
    /// </summary>
    public class LiveSetBean
    {
        public int Type { get; set; }
        public int FontSize { get; set; }
        public int CaptionsType { get; set; }
        public int DefaultRow { get; set; }
        public int DefaultBackroud { get; set; }
        public int OriginalColor { get; set; }
        public int TranslationColor { get; set; }
        public string Spokesman { get; set; }
        public int Arrange { get; set; }
    }
}
