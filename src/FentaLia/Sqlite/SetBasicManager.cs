using FentaLia.SqliteBean;
using Microsoft.Data.Sqlite;
using WpfAppTest.Contant;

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
            Execute(@"CREATE TABLE IF NOT EXISTS SetBasic (Id INTEGER PRIMARY KEY, IsMic INTEGER, FontSize INTEGER, CaptionsType INTEGER,
                DefaultRow INTEGER, DefaultBackroud INTEGER, OriginalColor INTEGER, TranslationColor INTEGER)");
            Execute("INSERT OR IGNORE INTO SetBasic VALUES (1, 1, 20, 0, 2, 1, 0, 0)");
        }

        private static void Execute(string sql, int value = 0)
        {
            using var connection = new SqliteConnection(Contants.Sqlite);
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            command.Parameters.AddWithValue("$value", value);
            command.ExecuteNonQuery();
        }

        private static Task Set(string column, int value)
        {
            return Task.Run(() => Execute($"UPDATE SetBasic SET {column} = $value WHERE Id = 1", value));
        }

        public SetBasicBean GetData()
        {
            using var connection = new SqliteConnection(Contants.Sqlite);
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = "SELECT IsMic, FontSize, CaptionsType, DefaultRow, DefaultBackroud, OriginalColor, TranslationColor FROM SetBasic WHERE Id = 1";
            using var reader = command.ExecuteReader();
            if (!reader.Read())
            {
                return null;
            }
            return new SetBasicBean
            {
                IsMic = reader.GetInt32(0),
                FontSize = reader.GetInt32(1),
                CaptionsType = reader.GetInt32(2),
                DefaultRow = reader.GetInt32(3),
                DefaultBackroud = reader.GetInt32(4),
                OriginalColor = reader.GetInt32(5),
                TranslationColor = reader.GetInt32(6)
            };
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
