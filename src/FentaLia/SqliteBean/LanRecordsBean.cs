/*
 * Remembers, per feature Type, the last chosen source and target languages by display name and
 * key, plus a font size kept as a string.
 */
namespace FentaLia.SqliteBean
{
    /// <summary>
    /// 某功能上次选择的语言
    /// </summary>
    public class LanRecordsBean
    {
        public int Type { get; set; }
        public string Name { get; set; }
        public string FromName { get; set; }
        public string FromKey { get; set; }
        public string ToName { get; set; }
        public string ToKey { get; set; }
        public string FontSize { get; set; }
    }
}
