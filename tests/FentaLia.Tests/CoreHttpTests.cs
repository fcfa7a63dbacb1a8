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

        // 余额：各功能只认自己的点数/天数和通用点数；没有余额不可用
        [Fact]
        public async Task IsHaveMoneyCountsOnlyTheBalancesOfTheFunction()
        {
            await Login("Bearer m");
            async Task Balances(double provisional, double residual, double high, double super, int highDays, int screenDays) =>
                await UserManager.Instance.UpdateData("u1", Config.True, "", "Tom", "", 0, provisional, 0, residual, high, super, highDays, screenDays);

            await Balances(0, 0, 0, 0, 0, 0);
            Assert.False(await OftenUtils.IsHaveMoney(1));
            Assert.False(await OftenUtils.IsHaveMoney(6));

            await Balances(0, 0, 0, 5, 0, 0);
            Assert.True(await OftenUtils.IsHaveMoney(2));
            Assert.True(await OftenUtils.IsHaveMoney(4));
            Assert.False(await OftenUtils.IsHaveMoney(1));
            Assert.False(await OftenUtils.IsHaveMoney(3));

            await Balances(0, 0, 0, 0, 3, 0);
            Assert.True(await OftenUtils.IsHaveMoney(1));
            Assert.False(await OftenUtils.IsHaveMoney(4));

            await Balances(10, 0, 0, 0, 0, 0);
            Assert.True(await OftenUtils.IsHaveMoney(6));
            Assert.False(await OftenUtils.IsHaveMoney(5));

            await Balances(0, 1, 0, 0, 0, 0);
            Assert.True(await OftenUtils.IsHaveMoney(5));
        }
    }
}
