/*
 * Keeps display settings for each side (Type) in LiveSet, one row per side. GetData returns a
 * side's row or null. Every setter goes through Set, which first creates the row from the column
 * defaults and then changes one column, so a side that was set once has defaults for every other
 * field.
 */
using FentaLia.SqliteBean;

namespace FentaLia.Sqlite
{
    /// <summary>
    /// 直播会议左右两侧 (Type) 的显示设置, 默认值与 LiveInterviewWindow 一致
    /// </summary>
    public class LiveSetManager
    {
        /// <summary>
        /// Lazy creates the instance and the table once, on first access.
        /// </summary>
        private static readonly Lazy<LiveSetManager> instance = new Lazy<LiveSetManager>(() => new LiveSetManager());
        public static LiveSetManager Instance => instance.Value;

        private LiveSetManager()
        {
            SqliteExec.Execute("CREATE TABLE IF NOT EXISTS LiveSet (Type INTEGER PRIMARY KEY, FontSize INTEGER DEFAULT 14, CaptionsType INTEGER DEFAULT 3, DefaultRow INTEGER DEFAULT 1, " +
                "DefaultBackroud INTEGER DEFAULT 1, OriginalColor INTEGER DEFAULT 1, TranslationColor INTEGER DEFAULT 2, Spokesman TEXT DEFAULT '', Arrange INTEGER DEFAULT 1)");
        }

        /// <summary>
        /// 某侧的设置, 没有设置过则为 null
        /// </summary>
        public LiveSetBean? GetData(int type)
        {
            // Every column except Spokesman is read as an integer. Rows created by Set get column
            // defaults instead of NULLs.
            return SqliteExec.Query("SELECT * FROM LiveSet WHERE Type = $type", r => new LiveSetBean
            {
                Type = Convert.ToInt32(r["Type"]),
                FontSize = Convert.ToInt32(r["FontSize"]),
                CaptionsType = Convert.ToInt32(r["CaptionsType"]),
                DefaultRow = Convert.ToInt32(r["DefaultRow"]),
                DefaultBackroud = Convert.ToInt32(r["DefaultBackroud"]),
                OriginalColor = Convert.ToInt32(r["OriginalColor"]),
                TranslationColor = Convert.ToInt32(r["TranslationColor"]),
                Spokesman = r["Spokesman"].ToString(),
                Arrange = Convert.ToInt32(r["Arrange"])
            }, ("$type", type)).FirstOrDefault();
        }

        /// <summary>
        /// 改一项, 其余保持不变
        /// </summary>
        private async Task Set(int type, string column, object value)
        {
            // For example, SetRows(2, 3) on an empty table inserts Type 2 with FontSize 14,
            // CaptionsType 3, DefaultRow 1 and the other defaults, then updates DefaultRow to 3.
            // INSERT OR IGNORE leaves an existing row untouched. The column name is interpolated
            // into the SQL, so it must be one of the table's columns; each setter below passes a
            // fixed one.
            await SqliteExec.ExecuteAsync($"INSERT OR IGNORE INTO LiveSet (Type) VALUES ($type); UPDATE LiveSet SET {column} = $value WHERE Type = $type",
                ("$type", type), ("$value", value));
        }

        public Task SetFontSize(int type, int fontSize) => Set(type, "FontSize", fontSize);
        public Task SetCaptions(int type, int captionsType) => Set(type, "CaptionsType", captionsType);
        public Task SetRows(int type, int rows) => Set(type, "DefaultRow", rows);
        public Task SetBg(int type, int background) => Set(type, "DefaultBackroud", background);
        public Task SetOriginalColor(int type, int color) => Set(type, "OriginalColor", color);
        public Task SetTranslationColor(int type, int color) => Set(type, "TranslationColor", color);
        public Task SetSpokesman(int type, string name) => Set(type, "Spokesman", name);
        public Task SetArrange(int type, int arrange) => Set(type, "Arrange", arrange);
    }
}
