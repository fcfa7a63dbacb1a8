/*
 * Data holder for one document translation record: file name, time, source and target language
 * names, download link, price and status, all kept as strings.
 */
namespace FentaLia.SqliteBean
{
    /// <summary>
    /// 文档翻译记录
    /// </summary>
    public class DocRecordsBean
    {
        public string DocId { get; set; }
        public string FileName { get; set; }
        public string Time { get; set; }
        public string FromName { get; set; }
        public string ToName { get; set; }
        public string DownloadUrl { get; set; }
        public string Price { get; set; }
        public string Status { get; set; }
    }
}
