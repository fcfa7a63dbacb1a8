/*
 * Runs parameterised SQL against the local SQLite database named by Contants.Sqlite. Every call
 * opens a fresh connection and disposes it when the call returns, so no connection is shared
 * between callers. Each public method builds its command through Command. The command is then
 * either executed for its side effects or read row by row through a mapper the caller supplies.
 */
using Microsoft.Data.Sqlite;
using WpfAppTest.Contant;

namespace FentaLia.Sqlite
{
    /// <summary>
    /// 本地数据库公共操作: 每次打开一个新连接 (Contants.Sqlite)
    /// 参数写法: ("$name", value)
    /// </summary>
    internal static class SqliteExec
    {
        /// <summary>
        /// Binds each (name, value) pair by name, so the names must match the placeholders in sql.
        /// For example, ("$id", "42") fills $id.
        /// </summary>
        private static SqliteCommand Command(SqliteConnection connection, string sql, (string, object?)[] args)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (var (name, value) in args)
            {
                // A null value becomes DBNull.Value, so the parameter binds as SQL NULL.
                command.Parameters.AddWithValue(name, value ?? DBNull.Value);
            }
            return command;
        }

        public static void Execute(string sql, params (string, object?)[] args)
        {
            using var connection = new SqliteConnection(Contants.Sqlite);
            connection.Open();
            Command(connection, sql, args).ExecuteNonQuery();
        }

        public static async Task ExecuteAsync(string sql, params (string, object?)[] args)
        {
            using var connection = new SqliteConnection(Contants.Sqlite);
            await connection.OpenAsync();
            await Command(connection, sql, args).ExecuteNonQueryAsync();
        }

        /// <summary>
        /// Rows are mapped and collected while the connection is still open. A query with no rows
        /// gives an empty list, not null.
        /// </summary>
        public static List<T> Query<T>(string sql, Func<SqliteDataReader, T> read, params (string, object?)[] args)
        {
            List<T> list = new List<T>();
            using var connection = new SqliteConnection(Contants.Sqlite);
            connection.Open();
            using SqliteDataReader reader = Command(connection, sql, args).ExecuteReader();
            while (reader.Read())
            {
                list.Add(read(reader));
            }
            return list;
        }
    }
}
