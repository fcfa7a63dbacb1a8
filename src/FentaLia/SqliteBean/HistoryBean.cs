/*
 * Data holder for one history record. SelectRecordWindow shows these by Name and hands KeyId, Type
 * and Name to its OnClicked subscribers.
 */
namespace FentaLia.SqliteBean
{
    /// <summary>
    /// 历史记录
    /// </summary>
    public class HistoryBean
    {
        public string KeyId { get; set; }
        public string Name { get; set; }
        public string TotalTime { get; set; }
        public string UpdateTime { get; set; }
        public string AudioFilePath { get; set; }
        public int Type { get; set; }
    }
}
