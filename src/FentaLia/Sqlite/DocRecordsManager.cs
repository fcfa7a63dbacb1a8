/*
 * Stores document translation records in DocRecords, one row per DocId. The singleton creates the
 * table on first use. UpdateData inserts or refreshes a row, and the getters map rows through
 * Query into DocRecordsBean. Id only orders rows by insertion and is never read back.
 */
using FentaLia.SqliteBean;

namespace FentaLia.Sqlite
{
    /// <summary>
    /// 文档翻译记录: 上传时写入, 刷新状态时只更新下载地址、价格和状态
    /// </summary>
    public class DocRecordsManager
    {
        /// <summary>
        /// Lazy runs the constructor once, on the first Instance access, so the table exists before
        /// any query.
        /// </summary>
        private static readonly Lazy<DocRecordsManager> instance = new Lazy<DocRecordsManager>(() => new DocRecordsManager());
        public static DocRecordsManager Instance => instance.Value;

        private DocRecordsManager()
        {
            SqliteExec.Execute("CREATE TABLE IF NOT EXISTS DocRecords (Id INTEGER PRIMARY KEY AUTOINCREMENT, DocId TEXT UNIQUE, FileName TEXT, Time TEXT, FromName TEXT, ToName TEXT, DownloadUrl TEXT, Price TEXT, Status TEXT)");
        }

        /// <summary>
        /// Maps every column except Id to text. A NULL column becomes an empty string through
        /// DBNull.ToString().
        /// </summary>
        private static List<DocRecordsBean> Query(string sql, params (string, object?)[] args)
        {
            return SqliteExec.Query(sql, r => new DocRecordsBean
            {
                DocId = r["DocId"].ToString(),
                FileName = r["FileName"].ToString(),
                Time = r["Time"].ToString(),
                FromName = r["FromName"].ToString(),
                ToName = r["ToName"].ToString(),
                DownloadUrl = r["DownloadUrl"].ToString(),
                Price = r["Price"].ToString(),
                Status = r["Status"].ToString()
            }, args);
        }

        public async Task UpdateData(string docId, string fileName, string time, string fromName, string toName, string downloadUrl, string price, string status)
        {
            // This is an upsert. A new DocId inserts all columns. An existing DocId keeps its Id,
            // file name, time and languages, and takes only the new URL, price and status. For
            // example, a second call with a different fileName leaves the old name in place.
            await SqliteExec.ExecuteAsync("INSERT INTO DocRecords (DocId, FileName, Time, FromName, ToName, DownloadUrl, Price, Status) VALUES ($docId, $fileName, $time, $fromName, $toName, $url, $price, $status) " +
                "ON CONFLICT(DocId) DO UPDATE SET DownloadUrl = excluded.DownloadUrl, Price = excluded.Price, Status = excluded.Status",
                ("$docId", docId), ("$fileName", fileName), ("$time", time), ("$fromName", fromName), ("$toName", toName), ("$url", downloadUrl), ("$price", price), ("$status", status));
        }

        public DocRecordsBean? GetDataById(string docId)
        {
            return Query("SELECT * FROM DocRecords WHERE DocId = $docId", ("$docId", docId)).FirstOrDefault();
        }

        /// <summary>
        /// 最近上传的一个文档
        /// </summary>
        public DocRecordsBean? GetDataByLast()
        {
            return Query("SELECT * FROM DocRecords ORDER BY Id DESC LIMIT 1").FirstOrDefault();
        }
    }
}
