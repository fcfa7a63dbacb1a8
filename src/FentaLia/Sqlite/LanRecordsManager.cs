/*
 * Holds one LanRecords row per feature Type: the last chosen source and target language names and
 * keys, a name and a font size. UpdateData overwrites the row for its type, and GetDataById reads
 * it back.
 */
using FentaLia.SqliteBean;

namespace FentaLia.Sqlite
{
    /// <summary>
    /// 每个功能 (Type) 上次选择的语言 (和字号)
    /// </summary>
    public class LanRecordsManager
    {
        /// <summary>
        /// Lazy creates the instance and the table on first access.
        /// </summary>
        private static readonly Lazy<LanRecordsManager> instance = new Lazy<LanRecordsManager>(() => new LanRecordsManager());
        public static LanRecordsManager Instance => instance.Value;

        private LanRecordsManager()
        {
            SqliteExec.Execute("CREATE TABLE IF NOT EXISTS LanRecords (Type INTEGER PRIMARY KEY, Name TEXT, FromName TEXT, FromKey TEXT, ToName TEXT, ToKey TEXT, FontSize TEXT)");
        }

        public async Task UpdateData(string fromName, string fromKey, string toName, string toKey, string fontSize, string name, int type)
        {
            // Type is the primary key, so INSERT OR REPLACE keeps exactly one row per feature.
            // Saving type 3 twice leaves only the second set of values.
            await SqliteExec.ExecuteAsync("INSERT OR REPLACE INTO LanRecords (Type, Name, FromName, FromKey, ToName, ToKey, FontSize) VALUES ($type, $name, $fromName, $fromKey, $toName, $toKey, $fontSize)",
                ("$type", type), ("$name", name), ("$fromName", fromName), ("$fromKey", fromKey), ("$toName", toName), ("$toKey", toKey), ("$fontSize", fontSize));
        }

        /// <summary>
        /// 某功能上次的语言, 没有则为 null
        /// </summary>
        public LanRecordsBean? GetDataById(int type)
        {
            // Type is read back through Convert.ToInt32, but FontSize is stored and returned as
            // text.
            return SqliteExec.Query("SELECT * FROM LanRecords WHERE Type = $type", r => new LanRecordsBean
            {
                Type = Convert.ToInt32(r["Type"]),
                Name = r["Name"].ToString(),
                FromName = r["FromName"].ToString(),
                FromKey = r["FromKey"].ToString(),
                ToName = r["ToName"].ToString(),
                ToKey = r["ToKey"].ToString(),
                FontSize = r["FontSize"].ToString()
            }, ("$type", type)).FirstOrDefault();
        }
    }
}
