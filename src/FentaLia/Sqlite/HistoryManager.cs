/*
 * Keeps one History row per record, keyed by KeyId, with its length, update time, audio path, name
 * and feature type. UpdateData writes a whole row and ModifyName changes only the name. Both
 * readers map rows through Read and put the newest UpdateTime first.
 */
using FentaLia.SqliteBean;

namespace FentaLia.Sqlite
{
    /// <summary>
    /// 历史记录 (每次识别/翻译一条, KeyId 为开始时间)
    /// </summary>
    public class HistoryManager
    {
        private static readonly Lazy<HistoryManager> instance = new Lazy<HistoryManager>(() => new HistoryManager());
        public static HistoryManager Instance => instance.Value;

        private HistoryManager()
        {
            SqliteExec.Execute("CREATE TABLE IF NOT EXISTS History (KeyId TEXT PRIMARY KEY, TotalTime TEXT, UpdateTime TEXT, AudioFilePath TEXT, Name TEXT, Type INTEGER)");
        }

        /// <summary>
        /// Shared mapper for both queries. Type goes through Convert.ToInt32 because SQLite
        /// integers come back as long.
        /// </summary>
        private static HistoryBean Read(Microsoft.Data.Sqlite.SqliteDataReader r) => new HistoryBean
        {
            KeyId = r["KeyId"].ToString(),
            TotalTime = r["TotalTime"].ToString(),
            UpdateTime = r["UpdateTime"].ToString(),
            AudioFilePath = r["AudioFilePath"].ToString(),
            Name = r["Name"].ToString(),
            Type = Convert.ToInt32(r["Type"])
        };

        /// <summary>
        /// 保存一条记录, 已有则覆盖; 没有开始过（keyId 为空）则不写
        /// </summary>
        public async Task UpdateData(string keyId, string totalTime, string updateTime, string audioFilePath, string name, int feature)
        {
            if (string.IsNullOrEmpty(keyId)) return;
            // INSERT OR REPLACE replaces the whole row, so every column must be passed again. To
            // change only the name, use ModifyName.
            await SqliteExec.ExecuteAsync("INSERT OR REPLACE INTO History (KeyId, TotalTime, UpdateTime, AudioFilePath, Name, Type) VALUES ($keyId, $totalTime, $updateTime, $path, $name, $type)",
                ("$keyId", keyId), ("$totalTime", totalTime), ("$updateTime", updateTime), ("$path", audioFilePath), ("$name", name), ("$type", feature));
        }

        /// <summary>
        /// 全部记录, 最新的在前
        /// </summary>
        public List<HistoryBean> GetData()
        {
            // UpdateTime is TEXT, so rows are ordered by string comparison. Newest-first holds
            // only when the time strings sort that way.
            return SqliteExec.Query("SELECT * FROM History ORDER BY UpdateTime DESC", Read);
        }

        /// <summary>
        /// 按名字搜索, 最新的在前
        /// </summary>
        public List<HistoryBean> GetDataByKey(string key)
        {
            // The key is wrapped as "%key%", so "meet" matches any name that contains it. A % or _
            // inside key acts as a wildcard.
            return SqliteExec.Query("SELECT * FROM History WHERE Name LIKE $key ORDER BY UpdateTime DESC", Read, ("$key", "%" + key + "%"));
        }

        public async Task DeleteData(string keyId)
        {
            await SqliteExec.ExecuteAsync("DELETE FROM History WHERE KeyId = $keyId", ("$keyId", keyId));
        }

        public async Task ModifyName(string keyId, string name)
        {
            await SqliteExec.ExecuteAsync("UPDATE History SET Name = $name WHERE KeyId = $keyId", ("$keyId", keyId), ("$name", name));
        }
    }
}
