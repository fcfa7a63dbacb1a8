using Microsoft.Data.Sqlite;
using WpfAppTest.Contant;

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
            using var connection = new SqliteConnection(Contants.Sqlite);
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = @"CREATE TABLE IF NOT EXISTS Log (Id INTEGER PRIMARY KEY AUTOINCREMENT, Title TEXT, Content TEXT,
                CreateTime TEXT, Duration TEXT, IsSuccess TEXT, Type INTEGER)";
            command.ExecuteNonQuery();
        }

        public async Task InsertLog(string title, string content, string createTime, string duration, string isSuccess, int type)
        {
            using var connection = new SqliteConnection(Contants.Sqlite);
            await connection.OpenAsync();
            using var command = connection.CreateCommand();
            command.CommandText = @"INSERT INTO Log (Title, Content, CreateTime, Duration, IsSuccess, Type)
                VALUES ($title, $content, $time, $duration, $success, $type)";
            command.Parameters.AddWithValue("$title", title ?? "");
            command.Parameters.AddWithValue("$content", content ?? "");
            command.Parameters.AddWithValue("$time", createTime ?? "");
            command.Parameters.AddWithValue("$duration", duration ?? "");
            command.Parameters.AddWithValue("$success", isSuccess ?? "");
            command.Parameters.AddWithValue("$type", type);
            await command.ExecuteNonQueryAsync();
        }
    }
}
