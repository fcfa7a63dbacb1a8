/*
 * Two property bags with no logic. OldHistoryBean keeps a record's id, length, file path, type
 * name and a JSON string. OldListBean pairs an original text with its translation.
 */
namespace FentaLia.Model
{
    /// <summary>
    /// 旧版本保存的历史记录（json 文件）
    /// </summary>
    public class OldHistoryBean
    {
        public string Id { get; set; }
        public string TotalTime { get; set; }
        public string FilePath { get; set; }
        public string TypeName { get; set; }
        public string RecordJson { get; set; }
    }

    public class OldListBean
    {
        public string OriginalText { get; set; }
        public string TranslateText { get; set; }
    }
}
