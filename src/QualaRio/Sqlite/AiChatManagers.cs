/*
 * Three singleton SQLite stores for AI chat: the messages of the current conversation, the saved
 * sessions, and the messages of each saved session. Each constructor creates its table if it is
 * missing, so the first Instance access runs DDL. Reads run the blocking SqliteExec.Query on the
 * thread pool, and writes go through SqliteExec.ExecuteAsync. Inserts use INSERT OR REPLACE, so
 * writing an existing key overwrites that row. Saved-session messages reuse the row mapper of the
 * current-conversation table, which depends on the shared column names.
 */
using FentaLia.Model;
using FentaLia.Sqlite;
using Microsoft.Data.Sqlite;

namespace QualaRio.Sqlite
{
    /// <summary>
    /// 当前 AI 对话的消息
    /// </summary>
    public class AiChatRecordManager
    {
        private static readonly Lazy<AiChatRecordManager> instance = new(() => new AiChatRecordManager());
        public static AiChatRecordManager Instance => instance.Value;

        private AiChatRecordManager()
        {
            // Id is INTEGER PRIMARY KEY, so it serves as the rowid. Callers supply it, and ORDER
            // BY Id follows insertion order only if callers use increasing ids.
            SqliteExec.Execute("CREATE TABLE IF NOT EXISTS AiChatRecord (Id INTEGER PRIMARY KEY, Message TEXT, Type INTEGER, MessageType INTEGER, FileId TEXT, FileName TEXT, ImageList TEXT)");
        }

        /// <summary>
        /// Columns are read by name, so this mapper also works on AiSessionRecord rows despite the
        /// extra KeyId column. Id is passed twice, as a number and as a string. A NULL Message
        /// becomes an empty string through DBNull.ToString. NULL FileId, FileName or ImageList
        /// becomes null through the as cast. A NULL Type or MessageType makes Convert throw.
        /// </summary>
        internal static AiChatRecord Read(SqliteDataReader r) => new(Convert.ToInt64(r["Id"]), r["Id"].ToString()!, r["Message"].ToString()!,
            Convert.ToInt32(r["Type"]), Convert.ToInt32(r["MessageType"]), r["FileId"] as string, r["FileName"] as string, r["ImageList"] as string);

        /// <summary>
        /// Task.Run keeps the blocking query off the caller's thread.
        /// </summary>
        public Task<List<AiChatRecord>> GetDataAsyn() => Task.Run(() => SqliteExec.Query("SELECT * FROM AiChatRecord ORDER BY Id", Read));

        /// <summary>
        /// Returns null when no row has this Id.
        /// </summary>
        public Task<AiChatRecord?> GetDataByIdAsync(long id) => Task.Run(() => SqliteExec.Query("SELECT * FROM AiChatRecord WHERE Id = $id", Read, ("$id", id)).FirstOrDefault());

        /// <summary>
        /// Values bind in column order, so the parameter order must match the CREATE TABLE.
        /// </summary>
        public Task InsertDataAsync(long id, string message, int type, int messageType, string? fileId, string? fileName, string? imageList) =>
            SqliteExec.ExecuteAsync("INSERT OR REPLACE INTO AiChatRecord VALUES ($id, $message, $type, $messageType, $fileId, $fileName, $imageList)",
                ("$id", id), ("$message", message), ("$type", type), ("$messageType", messageType), ("$fileId", fileId), ("$fileName", fileName), ("$imageList", imageList));

        /// <summary>
        /// Clears only the current conversation; saved sessions live in the other two tables.
        /// </summary>
        public Task DeleteAllAsync() => SqliteExec.ExecuteAsync("DELETE FROM AiChatRecord");
    }

    /// <summary>
    /// 保存的 AI 会话（KeyId 为保存时间）
    /// </summary>
    public class AiSessionManager
    {
        private static readonly Lazy<AiSessionManager> instance = new(() => new AiSessionManager());
        public static AiSessionManager Instance => instance.Value;

        private AiSessionManager()
        {
            // KeyId is text and sorts as text, so "9" sorts after "10". Newest-first order holds
            // only for keys of equal width.
            SqliteExec.Execute("CREATE TABLE IF NOT EXISTS AiSession (KeyId TEXT PRIMARY KEY, SessionId TEXT, ReName TEXT, AiName TEXT)");
        }

        /// <summary>
        /// Each column is read with ToString, so a NULL becomes an empty string.
        /// </summary>
        private static SessionBean Read(SqliteDataReader r) => new(r["KeyId"].ToString()!, r["SessionId"].ToString()!, r["ReName"].ToString()!, r["AiName"].ToString()!);

        public Task<List<SessionBean>> GetData() => Task.Run(() => SqliteExec.Query("SELECT * FROM AiSession ORDER BY KeyId DESC", Read));

        public Task<SessionBean?> GetDataByKeyId(string keyId) => Task.Run(() => SqliteExec.Query("SELECT * FROM AiSession WHERE KeyId = $keyId", Read, ("$keyId", keyId)).FirstOrDefault());

        /// <summary>
        /// Returns null when the table is empty.
        /// </summary>
        public Task<string?> GetLastKeyIdAsync() => Task.Run(() => SqliteExec.Query("SELECT KeyId FROM AiSession ORDER BY KeyId DESC LIMIT 1", r => r["KeyId"].ToString()).FirstOrDefault());

        public Task InsertData(string keyId, string sessionId, string reName, string aiName) =>
            SqliteExec.ExecuteAsync("INSERT OR REPLACE INTO AiSession VALUES ($keyId, $sessionId, $reName, $aiName)",
                ("$keyId", keyId), ("$sessionId", sessionId), ("$reName", reName), ("$aiName", aiName));

        /// <summary>
        /// Does nothing when no row has this keyId.
        /// </summary>
        public Task ModifyReName(string keyId, string reName) =>
            SqliteExec.ExecuteAsync("UPDATE AiSession SET ReName = $reName WHERE KeyId = $keyId", ("$keyId", keyId), ("$reName", reName));

        /// <summary>
        /// Removes only the session row. Its messages stay in AiSessionRecord until
        /// AiSessionRecordManager.DeleteData is called with the same key.
        /// </summary>
        public Task DeleteData(string keyId) => SqliteExec.ExecuteAsync("DELETE FROM AiSession WHERE KeyId = $keyId", ("$keyId", keyId));
    }

    /// <summary>
    /// 保存的 AI 会话的消息
    /// </summary>
    public class AiSessionRecordManager
    {
        private static readonly Lazy<AiSessionRecordManager> instance = new(() => new AiSessionRecordManager());
        public static AiSessionRecordManager Instance => instance.Value;

        private AiSessionRecordManager()
        {
            // Because the key is composite, the same message Id can appear under different
            // sessions.
            SqliteExec.Execute("CREATE TABLE IF NOT EXISTS AiSessionRecord (KeyId TEXT, Id INTEGER, Message TEXT, Type INTEGER, MessageType INTEGER, FileId TEXT, FileName TEXT, ImageList TEXT, PRIMARY KEY (KeyId, Id))");
        }

        public Task<List<AiChatRecord>> GetDataByKeyId(string keyId) =>
            Task.Run(() => SqliteExec.Query("SELECT * FROM AiSessionRecord WHERE KeyId = $keyId ORDER BY Id", AiChatRecordManager.Read, ("$keyId", keyId)));

        /// <summary>
        /// This filters on Id alone. If several sessions hold that Id, the first row SQLite returns
        /// is used.
        /// </summary>
        public Task<AiChatRecord?> GetDataByIdAsync(long id) =>
            Task.Run(() => SqliteExec.Query("SELECT * FROM AiSessionRecord WHERE Id = $id", AiChatRecordManager.Read, ("$id", id)).FirstOrDefault());

        public Task InsertData(string keyId, long id, string message, int type, int messageType, string? fileId, string? fileName, string? imageList) =>
            SqliteExec.ExecuteAsync("INSERT OR REPLACE INTO AiSessionRecord VALUES ($keyId, $id, $message, $type, $messageType, $fileId, $fileName, $imageList)",
                ("$keyId", keyId), ("$id", id), ("$message", message), ("$type", type), ("$messageType", messageType), ("$fileId", fileId), ("$fileName", fileName), ("$imageList", imageList));

        /// <summary>
        /// Removes every message of one saved session.
        /// </summary>
        public Task DeleteData(string keyId) => SqliteExec.ExecuteAsync("DELETE FROM AiSessionRecord WHERE KeyId = $keyId", ("$keyId", keyId));
    }
}
