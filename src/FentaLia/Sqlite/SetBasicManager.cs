/*
 * Holds the basic settings as the single SetBasic row with Id 1. The constructor creates the table
 * and seeds that row. GetData reads the row by column position, and each setter changes one column
 * through Set.
 */
using FentaLia.SqliteBean;

namespace FentaLia.Sqlite
{
    /// <summary>
    /// 基础设置，只有一行，建表时写入默认值
    /// </summary>
    public class SetBasicManager
    {
        private static readonly Lazy<SetBasicManager> instance = new(() => new SetBasicManager());
        public static SetBasicManager Instance => instance.Value;

        private SetBasicManager()
        {
            SqliteExec.Execute(@"CREATE TABLE IF NOT EXISTS SetBasic (Id INTEGER PRIMARY KEY, IsMic INTEGER, FontSize INTEGER, CaptionsType INTEGER,
                DefaultRow INTEGER, DefaultBackroud INTEGER, OriginalColor INTEGER, TranslationColor INTEGER)");
            // INSERT OR IGNORE seeds the defaults only once, so later runs keep the stored values.
            // The values follow column order: IsMic 1, FontSize 20, CaptionsType 0, DefaultRow 2,
            // DefaultBackroud 1, OriginalColor 0, TranslationColor 0.
            SqliteExec.Execute("INSERT OR IGNORE INTO SetBasic VALUES (1, 1, 20, 0, 2, 1, 0, 0)");
        }

        private static Task Set(string column, int value)
        {
            // Runs the synchronous Execute on the thread pool. The column name is interpolated
            // into the SQL, and each setter below passes a fixed one.
            return Task.Run(() => SqliteExec.Execute($"UPDATE SetBasic SET {column} = $value WHERE Id = 1", ("$value", value)));
        }

        public SetBasicBean GetData()
        {
            // Ordinals 0 to 6 follow the SELECT list, so reordering the list means changing the
            // GetInt32 indexes too.
            return SqliteExec.Query("SELECT IsMic, FontSize, CaptionsType, DefaultRow, DefaultBackroud, OriginalColor, TranslationColor FROM SetBasic WHERE Id = 1", reader => new SetBasicBean
            {
                IsMic = reader.GetInt32(0),
                FontSize = reader.GetInt32(1),
                CaptionsType = reader.GetInt32(2),
                DefaultRow = reader.GetInt32(3),
                DefaultBackroud = reader.GetInt32(4),
                OriginalColor = reader.GetInt32(5),
                TranslationColor = reader.GetInt32(6)
            }).FirstOrDefault();
        }

        public Task SetMic(int isMic) => Set("IsMic", isMic);
        public Task SetFontSize(int size) => Set("FontSize", size);
        public Task SetCaptionsType(int type) => Set("CaptionsType", type);
        public Task SetDefaultRow(int rows) => Set("DefaultRow", rows);
        public Task SetDefaultBackroud(int type) => Set("DefaultBackroud", type);
        public Task SetOriginalColor(int type) => Set("OriginalColor", type);
        public Task SetTranslationColor(int type) => Set("TranslationColor", type);
    }
}
