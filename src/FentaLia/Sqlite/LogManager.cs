/*
 * Appends log entries to the Log table, one row per call with an autoincrement Id. The table is
 * created on first access to Instance.
 */
namespace FentaLia.Sqlite
{
    /// <summary>
    /// 日志（接口日志 Contants.HttpLog、普通日志 Contants.NormalLog）
    /// </summary>
    public class LogManager
    {
        private static readonly Lazy<LogManager> instance = new(() => new LogManager());
        public static LogManager Instance => instance.Value;

        private LogManager()
        {
            SqliteExec.Execute(@"CREATE TABLE IF NOT EXISTS Log (Id INTEGER PRIMARY KEY AUTOINCREMENT, Title TEXT, Content TEXT,
                CreateTime TEXT, Duration TEXT, IsSuccess TEXT, Type INTEGER)");
        }

        public async Task InsertLog(string title, string content, string createTime, string duration, string isSuccess, int type)
        {
            // Null strings are stored as empty text, so these columns never hold NULL. The type
            // value is the log kind, stored as an integer.
            await SqliteExec.ExecuteAsync(@"INSERT INTO Log (Title, Content, CreateTime, Duration, IsSuccess, Type)
                VALUES ($title, $content, $time, $duration, $success, $type)", ("$title", title ?? ""), ("$content", content ?? ""),
                ("$time", createTime ?? ""), ("$duration", duration ?? ""), ("$success", isSuccess ?? ""), ("$type", type));
        }
    }
}
