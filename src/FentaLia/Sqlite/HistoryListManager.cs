/*
 * Keeps each record's sentence lines in HistoryList, grouped by KeyId. InsertData appends one
 * line, GetData returns a record's lines in insertion order, and DeleteData drops all of a
 * record's lines at once.
 */
using FentaLia.SqliteBean;

namespace FentaLia.Sqlite
{
    /// <summary>
    /// 历史记录的内容: 每句原文/译文一行, KeyId 为所属记录 (HistoryManager) 的开始时间
    /// </summary>
    public class HistoryListManager
    {
        /// <summary>
        /// Lazy creates the instance, and with it the table, on the first Instance access.
        /// </summary>
        private static readonly Lazy<HistoryListManager> instance = new Lazy<HistoryListManager>(() => new HistoryListManager());
        public static HistoryListManager Instance => instance.Value;

        private HistoryListManager()
        {
            SqliteExec.Execute("CREATE TABLE IF NOT EXISTS HistoryList (Id INTEGER PRIMARY KEY AUTOINCREMENT, UpdateTime TEXT, KeyId TEXT, OriginalText TEXT, TranslateText TEXT)");
        }

        public async Task InsertData(string updateTime, string keyId, string originalText, string translateText)
        {
            await SqliteExec.ExecuteAsync("INSERT INTO HistoryList (UpdateTime, KeyId, OriginalText, TranslateText) VALUES ($updateTime, $keyId, $original, $translate)",
                ("$updateTime", updateTime), ("$keyId", keyId), ("$original", originalText), ("$translate", translateText));
        }

        /// <summary>
        /// 一条记录的全部内容, 按说话顺序
        /// </summary>
        public List<HistoryListBean> GetData(string keyId)
        {
            // ORDER BY Id follows insertion order because Id autoincrements. An unknown keyId
            // gives an empty list.
            return SqliteExec.Query("SELECT * FROM HistoryList WHERE KeyId = $keyId ORDER BY Id", r => new HistoryListBean
            {
                UpdateTime = r["UpdateTime"].ToString(),
                KeyId = r["KeyId"].ToString(),
                OriginalText = r["OriginalText"].ToString(),
                TranslateText = r["TranslateText"].ToString()
            }, ("$keyId", keyId));
        }

        public async Task DeleteData(string keyId)
        {
            // Removes only these lines. The History row with the same KeyId is removed by
            // HistoryManager.DeleteData.
            await SqliteExec.ExecuteAsync("DELETE FROM HistoryList WHERE KeyId = $keyId", ("$keyId", keyId));
        }
    }
}
