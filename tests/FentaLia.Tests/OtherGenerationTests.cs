using FentaLia.Sqlite;
using FentaLia.Tests.Support;
using Newtonsoft.Json;
using QualaRio.Network;
using QualaRio.Utils;
using WpfAppTest;
using WpfAppTest.Model;

namespace FentaLia.Tests
{
    /// <summary>
    /// 另一代界面的基础：NetworkManager 对后端的请求与错误，付费检查
    /// </summary>
    public class OtherGenerationTests
    {
        private static Task Login(string token) =>
            UserManager.Instance.InsertData("u1", Config.True, "", "Tom", "", "", token);

        // 会员页：GET 带查询参数与登录 Token，返回 result
        [Fact]
        public async Task GetSendsQueryAndTokenAndReturnsResult()
        {
            await Login("Bearer g1");
            using var server = new LocalServer(_ => (200, "{\"isSucceed\":true,\"result\":{\"title\":\"会员\",\"goods\":[{\"id\":\"7\",\"goodName\":\"月卡\",\"price\":30}]}}"));

            MemberBean bean = await NetworkManager.GetAsync<MemberBean>("api/Good/GetGoodDetailInfo", new { type = "1" });

            Assert.Equal(("会员", "月卡", 30.0), (bean.Title, bean.Goods[0].GoodName, bean.Goods[0].Price));
            var request = Assert.Single(server.Requests);
            Assert.Equal(("GET", "/api/Good/GetGoodDetailInfo?type=1"), (request.Method, request.PathAndQuery));
            Assert.Equal("Bearer g1", request.Headers["Authorization"]);
        }

        // 扣费：POST json 正文，数字结果按字符串取回（扣费单号）
        [Fact]
        public async Task PostSendsJsonBodyAndReadsNumberAsString()
        {
            using var server = new LocalServer(_ => (200, "{\"isSucceed\":true,\"result\":123456}"));

            string deductionNo = await NetworkManager.PostAsync<string>("api/Member/BeginTranslateV2", new { functionType = 2, status = 1 });

            Assert.Equal("123456", deductionNo);
            var request = Assert.Single(server.Requests);
            Assert.Equal(2, JsonConvert.DeserializeAnonymousType(request.Body, new { functionType = 0 })!.functionType);
        }

        // 业务失败：后端的提示成为 ApiException 的 Message（界面据此判断“余额不足”）
        [Fact]
        public async Task FailedResultThrowsApiExceptionWithBackendMessage()
        {
            using var server = new LocalServer(_ => (200, "{\"isSucceed\":false,\"message\":\"余额不足\"}"));

            var ex = await Assert.ThrowsAsync<ApiException>(() => NetworkManager.PostAsync<string>("api/Order/AddNewOrder", new { id = 1 }));

            Assert.Equal("余额不足", ex.Message);
        }

        // 非200：ApiException 带状态码
        [Fact]
        public async Task ServerErrorThrowsApiExceptionWithStatus()
        {
            using var server = new LocalServer(_ => (500, "oops"));

            var ex = await Assert.ThrowsAsync<ApiException>(() => NetworkManager.GetAsync<string>("api/x/y", null));

            Assert.Equal(500, ex.Code);
        }

        // 401：清除本地登录
        [Fact]
        public async Task UnauthorizedThrowsAndClearsLogin()
        {
            await Login("Bearer old");
            using var server = new LocalServer(_ => (401, ""));

            var ex = await Assert.ThrowsAsync<ApiException>(() => NetworkManager.GetAsync<string>("api/Member/GetUserInfo", null));

            Assert.Equal(401, ex.Code);
            for (int i = 0; i < 50 && UserManager.Instance.GetBasicData().IsLogin == 1; i++) await Task.Delay(100);
            Assert.Equal(0, UserManager.Instance.GetBasicData().IsLogin);
        }

        // AI 对话：流式结果逐行交给 onMessage，读完调 onComplete
        [Fact]
        public async Task StreamDeliversEachLineThenCompletes()
        {
            using var server = new LocalServer(_ => (200, "data:你好\ndata:[DONE]\n"));
            var lines = new List<string>();
            bool completed = false;
            string? error = null;

            await NetworkManager.StreamAsync("api/Ai/StreamChatV2", new { question = "hi" }, lines.Add, () => completed = true, e => error = e, CancellationToken.None);

            Assert.Equal(new[] { "data:你好", "data:[DONE]" }, lines);
            Assert.True(completed);
            Assert.Null(error);
        }

        // 余额：另一代页面的功能类型按本版 IsHaveMoney 的规则判断（只有超精点数时只能用超精/双语）
        [Fact]
        public async Task IsCanUseChecksTheBalanceOfTheFunction()
        {
            await Login("Bearer c");
            await UserManager.Instance.UpdateData("u1", Config.True, "", "Tom", "", 0, 0, 0, 0, 0, 5, 0, 0);

            Assert.True(OftenUtlis.IsCanUse(1));
            Assert.True(OftenUtlis.IsCanUse(18));
            Assert.False(OftenUtlis.IsCanUse(2));
            Assert.False(OftenUtlis.IsCanUse(13));
            Assert.False(OftenUtlis.IsCanUse(6));
        }

        // 高精识别连接：收到结果后服务端断开，界面收到 OnConnect(false)（不再静默）
        [Fact]
        public async Task RecognitionSocketReportsResultsThenServerClose()
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var listener = new System.Net.HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var events = new List<string>();
            var closed = new TaskCompletionSource();
            WebSocketManager.Instance.OnConnect += ok => { events.Add(ok.ToString()); if (!ok) closed.TrySetResult(); };
            WebSocketManager.Instance.OnReceive += events.Add;
            try
            {
                WebSocketManager.Instance.ConnectAsync($"ws://127.0.0.1:{port}/");
                var socket = (await (await listener.GetContextAsync()).AcceptWebSocketAsync(null)).WebSocket;
                await socket.SendAsync(System.Text.Encoding.UTF8.GetBytes("{\"text\":\"你好\"}"), System.Net.WebSockets.WebSocketMessageType.Text, true, CancellationToken.None);
                await socket.CloseOutputAsync(System.Net.WebSockets.WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);

                await closed.Task.WaitAsync(TimeSpan.FromSeconds(10));
                Assert.Equal(new[] { "True", "{\"text\":\"你好\"}", "False" }, events);
            }
            finally
            {
                WebSocketManager.Instance.ClearEventHandlers();
                await WebSocketManager.Instance.CloseAsync();
            }
        }
    }
}
