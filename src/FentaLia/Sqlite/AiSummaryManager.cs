namespace FentaLia.Sqlite
{
    /// <summary>
    /// 历史记录 (KeyId) 的 AI 总结 (json)
    /// </summary>
    public class AiSummaryManager
    {
        private static readonly Lazy<AiSummaryManager> instance = new Lazy<AiSummaryManager>(() => new AiSummaryManager());
        public static AiSummaryManager Instance => instance.Value;

        private AiSummaryManager()
        {
            SqliteExec.Execute("CREATE TABLE IF NOT EXISTS AiSummary (KeyId TEXT PRIMARY KEY, Json TEXT)");
        }

        /// <summary>
        /// 该记录已有的总结, 没有则为 null
        /// </summary>
        public string? GetRecordById(string keyId)
        {
            return SqliteExec.Query("SELECT Json FROM AiSummary WHERE KeyId = $keyId", r => r["Json"].ToString(), ("$keyId", keyId)).FirstOrDefault();
        }
    }
}
