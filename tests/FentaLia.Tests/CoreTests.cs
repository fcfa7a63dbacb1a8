using FentaLia.Sqlite;
using Microsoft.Data.Sqlite;
using WpfAppTest;
using WpfAppTest.Common;
using WpfAppTest.Contant;

namespace FentaLia.Tests
{
    /// <summary>
    /// 核心：配置文件、登录用户、日志
    /// </summary>
    public class CoreTests
    {
        // 登录保存用户 -> 刷新用户信息写入余额 -> 退出登录清空
        [Fact]
        public async Task UserIsSavedUpdatedAndCleared()
        {
            await UserManager.Instance.InsertData("u1", Config.True, "head.png", "Tom", "", "", Config.TokenDesc + "abc");
            var user = UserManager.Instance.GetBasicData();
            Assert.Equal(("u1", 1, "Bearer abc"), (user.UserId, user.IsLogin, user.Token));

            await UserManager.Instance.UpdateData("u1", Config.True, "h2.png", "Tom2", "P1", 2, 30, 10, 50, 6, 5, 7, 4);
            user = UserManager.Instance.GetBasicData();
            Assert.Equal(("h2.png", "Tom2", "P1", 2), (user.Head, user.NickName, user.ParentStudentCode, user.Type));
            Assert.Equal((30.0, 10, 50.0, 6.0, 5.0, 4, 7),
                (user.ProvisionalPoint, user.Duration, user.ResidualPoint, user.HighPoint, user.SuperPoint, user.HighDays, user.ScreenDays));
            Assert.Equal("Bearer abc", user.Token);

            await UserManager.Instance.ClearData("u1", Config.False, "", "", "", Config.False, Config.False, Config.False, Config.False, Config.False, Config.False, Config.False, Config.False);
            user = UserManager.Instance.GetBasicData();
            Assert.Equal((0, "", 0.0, 0.0), (user.IsLogin, user.Token, user.ResidualPoint, user.ProvisionalPoint));
        }

        // 一次登录只保留一个用户
        [Fact]
        public async Task NewLoginReplacesThePreviousUser()
        {
            await UserManager.Instance.InsertData("a", Config.True, "", "A", "", "", "Bearer a");
            await UserManager.Instance.InsertData("b", Config.True, "", "B", "", "", "Bearer b");
            Assert.Equal("b", UserManager.Instance.GetBasicData().UserId);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM User"));
        }

        internal static long Count(string sql)
        {
            using var connection = new SqliteConnection(Contants.Sqlite);
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            return (long)command.ExecuteScalar()!;
        }
    }
}
