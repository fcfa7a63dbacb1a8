/*
 * Data holder for one sentence of a history record: its original text, translation, update time
 * and owning KeyId.
 */
namespace FentaLia.SqliteBean
{
    /// <summary>
    /// 历史记录中的一句 (原文/译文)
    /// </summary>
    public class HistoryListBean
    {
        public string KeyId { get; set; }
        public string UpdateTime { get; set; }
        public string OriginalText { get; set; }
        public string TranslateText { get; set; }
    }
}
