using FentaLia.Sqlite;
using FentaLia.Tests.Support;
using WpfAppTest;
using WpfAppTest.Common;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;

namespace FentaLia.Tests
{
    /// <summary>
    /// 核心：HttpUtils 对后端的请求，余额判断
    /// </summary>
    public class CoreHttpTests
    {
        private static Task Login(string token) =>
            UserManager.Instance.InsertData("u1", Config.True, "", "Tom", "", "", token);

        // 成功：带登录 Token 等请求头，结果解析进 BaseResponse
        [Fact]
        public async Task PostSendsTokenHeaderAndParsesResult()
        {
            await Login("Bearer t1");
            using var server = new LocalServer(_ => (200, "{\"isSucceed\":true,\"message\":\"ok\",\"result\":{\"id\":\"u9\",\"token\":\"t9\"}}"));

            var response = await HttpUtils.BasePost<LoginBean>("{\"account\":\"1\"}", "api/user/login", true);

            Assert.True(response.IsSucceed);
            Assert.Equal(("u9", "t9"), (response.Result.Id, response.Result.Token));
            var request = Assert.Single(server.Requests);
            Assert.Equal(("POST", "/api/user/login"), (request.Method, request.PathAndQuery));
            Assert.Equal("Bearer t1", request.Headers["Authorization"]);
            Assert.Equal("PC", request.Headers["Platform"]);
            Assert.Contains("account", request.Body);
        }

        // 401：清除本地登录，返回 Token 失效
        [Fact]
        public async Task UnauthorizedClearsLoginAndReturnsTokenError()
        {
            await Login("Bearer old");
            using var server = new LocalServer(_ => (401, ""));

            var response = await HttpUtils.BaseGetAsync<UserInfoBean>("api/Member/GetUserInfo", null, true);

            Assert.False(response.IsSucceed);
            Assert.Equal(Config.TokenError, response.Message);
            for (int i = 0; i < 50 && UserManager.Instance.GetBasicData().IsLogin == 1; i++) await Task.Delay(100);
            Assert.Equal((0, ""), (UserManager.Instance.GetBasicData().IsLogin, UserManager.Instance.GetBasicData().Token));
        }

        // 非200：返回网络异常的提示并记录接口日志
        [Fact]
        public async Task ServerErrorReturnsErrorResponseAndLogsIt()
        {
            using var server = new LocalServer(_ => (500, "oops"));
            string path = "api/x/" + Guid.NewGuid().ToString("N");

            var response = await HttpUtils.BaseGetAsync<string>(path, new Dictionary<string, string> { { "id", "7" } });

            Assert.False(response.IsSucceed);
            Assert.NotEqual(Config.TokenError, response.Message);
            Assert.Equal($"/{path}?id=7", Assert.Single(server.Requests).PathAndQuery);
            Assert.Equal(1, CoreTests.Count($"SELECT COUNT(*) FROM Log WHERE Title LIKE '%StatusCode非200%{path}%' AND IsSuccess = 'False'"));
        }

        // 余额（各工具的付费检查）：GetUserInfo 如页面一样写入后端给的余额，各功能只认自己的点数/天数和通用点数
        [Theory]
        [InlineData("", "")]                                            // 没有余额：都不可用
        [InlineData("{\"type\":4,\"duration\":3}", "3")]               // 屏幕天数：只有屏幕翻译
        [InlineData("{\"type\":7,\"duration\":3}", "1")]               // 高精天数：只有高精
        [InlineData("{\"type\":6,\"point\":3}", "14")]                // 高精点数：高精与多语
        [InlineData("{\"type\":5,\"point\":3}", "24")]                // 超精点数：超精与多语
        [InlineData("", "12346", "\"vipInfos\":{\"type\":2,\"point\":3},")]  // 会员点数：除充值点数专用的 5 外都可用
        [InlineData("", "123456", "\"residualPoint\":3,")]              // 充值点数：都可用
        public async Task IsHaveMoneyCountsOnlyTheBalancesOfTheFunction(string tariff, string usable, string balance = "")
        {
            await Login("Bearer m");
            string name = Guid.NewGuid().ToString("N");
            using var server = new LocalServer(_ => (200, "{\"isSucceed\":true,\"result\":{\"id\":\"u1\",\"nickName\":\"" + name + "\","
                + balance + "\"tariffInfos\":[" + tariff + "]}}"));

            OftenUtils.GetUserInfo();
            for (int i = 0; i < 50 && UserManager.Instance.GetBasicData().NickName != name; i++) await Task.Delay(100);

            Assert.Equal(name, UserManager.Instance.GetBasicData().NickName);
            for (int type = 1; type <= 6; type++)
            {
                Assert.True(usable.Contains(type.ToString()) == await OftenUtils.IsHaveMoney(type), $"type {type}");
            }
        }
    }
}
