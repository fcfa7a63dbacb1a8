/*
 * Stores image translation results in HistoryImage, keyed by an autoincrement Id. The singleton
 * creates the table on first use. InsertData adds a row, GetData and GetDataById read rows through
 * Query, and DeleteData removes one row by Id.
 */
using FentaLia.SqliteBean;

namespace FentaLia.Sqlite
{
    /// <summary>
    /// 图片翻译的历史记录
    /// </summary>
    public class HistoryImageManager
    {
        /// <summary>
        /// Lazy builds the single instance on first access and runs the CREATE TABLE once.
        /// </summary>
        private static readonly Lazy<HistoryImageManager> instance = new Lazy<HistoryImageManager>(() => new HistoryImageManager());
        public static HistoryImageManager Instance => instance.Value;

        private HistoryImageManager()
        {
            SqliteExec.Execute("CREATE TABLE IF NOT EXISTS HistoryImage (Id INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT, Time TEXT, LanDesc TEXT, OriginalImgPath TEXT, TranslateImgBase TEXT, OriginalText TEXT, TranslateText TEXT)");
        }

        private static List<HistoryImageBean> Query(string sql, params (string, object?)[] args)
        {
            // Id goes through Convert.ToInt32 because SQLite returns integers as long. Text
            // columns use ToString, so NULL reads as empty.
            return SqliteExec.Query(sql, r => new HistoryImageBean
            {
                Id = Convert.ToInt32(r["Id"]),
                Name = r["Name"].ToString(),
                Time = r["Time"].ToString(),
                LanDesc = r["LanDesc"].ToString(),
                OriginalImgPath = r["OriginalImgPath"].ToString(),
                TranslateImgBase = r["TranslateImgBase"].ToString(),
                OriginalText = r["OriginalText"].ToString(),
                TranslateText = r["TranslateText"].ToString()
            }, args);
        }

        public async Task InsertData(string name, string time, string lanDesc, string originalImgPath, string translateImgBase, string originalText, string translateText)
        {
            // Every call makes a new row, even for identical content. The new Id is not returned.
            await SqliteExec.ExecuteAsync("INSERT INTO HistoryImage (Name, Time, LanDesc, OriginalImgPath, TranslateImgBase, OriginalText, TranslateText) VALUES ($name, $time, $lanDesc, $path, $base, $original, $translate)",
                ("$name", name), ("$time", time), ("$lanDesc", lanDesc), ("$path", originalImgPath), ("$base", translateImgBase), ("$original", originalText), ("$translate", translateText));
        }

        /// <summary>
        /// 全部记录, 最新的在前
        /// </summary>
        public List<HistoryImageBean> GetData()
        {
            return Query("SELECT * FROM HistoryImage ORDER BY Id DESC");
        }

        public HistoryImageBean? GetDataById(int id)
        {
            // Returns null when no row has that Id.
            return Query("SELECT * FROM HistoryImage WHERE Id = $id", ("$id", id)).FirstOrDefault();
        }

        public async Task DeleteData(int id)
        {
            // Deleting a missing Id changes nothing and does not throw.
            await SqliteExec.ExecuteAsync("DELETE FROM HistoryImage WHERE Id = $id", ("$id", id));
        }
    }
}
