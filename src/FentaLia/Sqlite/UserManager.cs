/*
 * Keeps the logged-in user in a local User table, written and read through SqliteExec. InsertData
 * empties the table before inserting, so after a login the table holds one row. UpdateData and
 * ClearData then rewrite that row, matched by UserId, and ClearData also blanks Token.
 * GetBasicData maps the first row into a UserBean, or returns null. The table is created when
 * Instance is first read, so it exists before any method runs.
 */
using FentaLia.SqliteBean;

namespace FentaLia.Sqlite
{
    /// <summary>
    /// 登录用户（只保存一个）
    /// </summary>
    public class UserManager
    {
        /// <summary>
        /// Lazy defers construction, and with it the CREATE TABLE, until Instance is first
        /// accessed.
        /// </summary>
        private static readonly Lazy<UserManager> instance = new(() => new UserManager());
        public static UserManager Instance => instance.Value;

        private UserManager()
        {
            // IF NOT EXISTS makes repeated starts harmless. An existing table keeps its rows and
            // columns unchanged.
            SqliteExec.Execute(@"CREATE TABLE IF NOT EXISTS User (UserId TEXT, IsLogin INTEGER, Head TEXT, NickName TEXT,
                ParentStudentCode TEXT, MyStudentCode TEXT, Token TEXT, Type INTEGER, ProvisionalPoint REAL, Duration INTEGER,
                ResidualPoint REAL, HighPoint REAL, SuperPoint REAL, HighDays INTEGER, ScreenDays INTEGER)");
        }

        /// <summary>
        /// 登录后保存用户
        /// </summary>
        public async Task InsertData(string userId, int isLogin, string head, string nickName, string parentStudentCode, string myStudentCode, string token)
        {
            // Task.Run moves the synchronous SQLite call off the caller's thread. The returned
            // task completes when the write has finished.
            await Task.Run(() =>
            {
                // DELETE and INSERT run in one command, so the previous user is dropped before the
                // new one is stored. Membership and point columns start at 0. Null strings are
                // stored as "", so the GetString calls in GetBasicData do not meet NULL.
                SqliteExec.Execute(@"DELETE FROM User; INSERT INTO User (UserId, IsLogin, Head, NickName, ParentStudentCode, MyStudentCode, Token, Type, ProvisionalPoint,
                    Duration, ResidualPoint, HighPoint, SuperPoint, HighDays, ScreenDays) VALUES ($id, $login, $head, $name, $parent, $my, $token, 0, 0, 0, 0, 0, 0, 0, 0)",
                    ("$id", userId ?? ""), ("$login", isLogin), ("$head", head ?? ""), ("$name", nickName ?? ""), ("$parent", parentStudentCode ?? ""), ("$my", myStudentCode ?? ""), ("$token", token ?? ""));
            });
        }

        /// <summary>
        /// 更新用户信息与余额
        /// </summary>
        public Task UpdateData(string userId, int isLogin, string head, string nickName, string parentStudentCode, int type, double provisionalPoint,
            int duration, double residualPoint, double highPoint, double superPoint, int screenDays, int highDays)
        {
            // screenDays and highDays are passed on in the order they arrive, and Update binds
            // them by name to ScreenDays and HighDays.
            return Update(userId, isLogin, head, nickName, parentStudentCode, type, provisionalPoint, duration, residualPoint, highPoint, superPoint, screenDays, highDays, false);
        }

        /// <summary>
        /// 退出登录：清空用户信息、余额和Token
        /// </summary>
        public Task ClearData(string userId, int isLogin, string head, string nickName, string parentStudentCode, int type, double provisionalPoint,
            int duration, double residualPoint, double highPoint, double superPoint, int screenDays, int highDays)
        {
            // Same update as UpdateData, except clearToken is true, so Token is also set to '' in
            // the same statement.
            return Update(userId, isLogin, head, nickName, parentStudentCode, type, provisionalPoint, duration, residualPoint, highPoint, superPoint, screenDays, highDays, true);
        }

        private async Task Update(string userId, int isLogin, string head, string nickName, string parentStudentCode, int type, double provisionalPoint,
            int duration, double residualPoint, double highPoint, double superPoint, int screenDays, int highDays, bool clearToken)
        {
            await Task.Run(() =>
            {
                // Only the fixed Token fragment is concatenated. With clearToken the text ends
                // "..., ScreenDays = $sd, Token = '' WHERE UserId = $id". A UserId with no stored
                // row updates nothing and raises no error.
                SqliteExec.Execute(@"UPDATE User SET IsLogin = $login, Head = $head, NickName = $name, ParentStudentCode = $parent, Type = $type,
                    ProvisionalPoint = $pp, Duration = $duration, ResidualPoint = $rp, HighPoint = $hp, SuperPoint = $sp, HighDays = $hd, ScreenDays = $sd"
                    + (clearToken ? ", Token = ''" : "") + " WHERE UserId = $id",
                    ("$id", userId ?? ""), ("$login", isLogin), ("$head", head ?? ""), ("$name", nickName ?? ""), ("$parent", parentStudentCode ?? ""), ("$type", type),
                    ("$pp", provisionalPoint), ("$duration", duration), ("$rp", residualPoint), ("$hp", highPoint), ("$sp", superPoint),
                    ("$hd", highDays), ("$sd", screenDays));
            });
        }

        /// <summary>
        /// 当前用户，没有则为 null
        /// </summary>
        public UserBean GetBasicData()
        {
            // LIMIT 1 plus FirstOrDefault gives the single stored user, or null for an empty
            // table. The column order in SELECT must match the ordinals 0 to 14 read below.
            return SqliteExec.Query(@"SELECT UserId, IsLogin, Head, NickName, ParentStudentCode, MyStudentCode, Token, Type, ProvisionalPoint, Duration,
                ResidualPoint, HighPoint, SuperPoint, HighDays, ScreenDays FROM User LIMIT 1", reader => new UserBean
            {
                UserId = reader.GetString(0),
                IsLogin = reader.GetInt32(1),
                Head = reader.GetString(2),
                NickName = reader.GetString(3),
                ParentStudentCode = reader.GetString(4),
                MyStudentCode = reader.GetString(5),
                Token = reader.GetString(6),
                Type = reader.GetInt32(7),
                ProvisionalPoint = reader.GetDouble(8),
                Duration = reader.GetInt32(9),
                ResidualPoint = reader.GetDouble(10),
                HighPoint = reader.GetDouble(11),
                SuperPoint = reader.GetDouble(12),
                HighDays = reader.GetInt32(13),
                ScreenDays = reader.GetInt32(14)
            }).FirstOrDefault();
        }
    }
}
