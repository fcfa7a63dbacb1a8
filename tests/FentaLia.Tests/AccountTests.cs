using System.Text.Json.Nodes;
using FentaLia.Sqlite;
using FentaLia.Tests.Support;
using WpfAppTest;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;

namespace FentaLia.Tests
{
    /// <summary>
    /// 会员与支付：会员商品、支付码的回复，以及下单不算付费
    /// </summary>
    public class AccountTests
    {
        private static async Task LoginWithoutBalance(string token)
        {
            await UserManager.Instance.InsertData("u1", Config.True, "", "Tom", "", "", token);
            await UserManager.Instance.UpdateData("u1", Config.True, "", "Tom", "", 0, 0, 0, 0, 0, 0, 0, 0);
        }

        // 会员页：按 typeId 取会员卡，读出标题和商品（名称、价格、每日点数、Id）
        [Fact]
        public async Task MemberCardAndGoodsAreReadFromTheReply()
        {
            await LoginWithoutBalance("Bearer a3");
            using var server = new LocalServer(_ => (200, "{\"isSucceed\":true,\"result\":{\"title\":\"黄金会员\",\"description\":\"每日刷新\"," +
                "\"goods\":[{\"id\":\"g1\",\"goodName\":\"月卡\",\"price\":30,\"point\":100},{\"id\":\"g2\",\"goodName\":\"季卡\",\"price\":80.5,\"point\":120}]}}"));

            var result = await HttpUtils.BaseGetAsync<MemberBean>(HttpUrl.GetMemberInfo, new Dictionary<string, string> { { "typeId", "2" } }, true, 30);

            Assert.True(result.IsSucceed);
            Assert.Equal(("黄金会员", "每日刷新"), (result.Result.Title, result.Result.Description));
            Assert.Equal(2, result.Result.Goods.Count);
            var good = result.Result.Goods[1];
            Assert.Equal(("g2", "季卡", 80.5, 120.0), (good.Id, good.GoodName, good.Price, good.Point));
            Assert.EndsWith("?typeId=2", Assert.Single(server.Requests).PathAndQuery);
        }

        // 下单和取支付码成功都不算付费：余额/会员只来自后端的用户信息
        [Fact]
        public async Task OrderAndPayCodeDoNotMakeTheUserPaid()
        {
            await LoginWithoutBalance("Bearer a4");
            using var server = new LocalServer(r => r.Method == "POST"
                ? (200, "{\"isSucceed\":true,\"result\":\"NO9\"}")
                : (200, "{\"isSucceed\":true,\"result\":\"weixin://pay\"}"));

            // 屏幕会员/超精页下单不写请求头参数：也须带登录 Token
            var order = await HttpUtils.BasePost<string>(new JsonObject { ["goodId"] = "g1", ["quantity"] = 1 }.ToString(), HttpUrl.GetOrder);
            var pay = await HttpUtils.BaseGetAsync<string>(HttpUrl.AliPay, new Dictionary<string, string> { { "orderNo", order.Result } }, true, 30);
            Assert.Equal(("NO9", "weixin://pay"), (order.Result, pay.Result));
            Assert.All(server.Requests, r => Assert.Equal("Bearer a4", r.Headers["Authorization"]));
            for (int type = 1; type <= 6; type++)
            {
                Assert.False(await OftenUtils.IsHaveMoney(type));
            }
        }

        // 错误：支付接口回的不是二维码地址（无法解析）时按失败返回，页面不会生成二维码
        [Fact]
        public async Task PayReplyThatCannotBeReadIsNotSucceeded()
        {
            await LoginWithoutBalance("Bearer a5");
            using var server = new LocalServer(_ => (200, "{\"isSucceed\":true,\"result\":{\"url\":\"weixin://pay\"}}"));

            var response = await HttpUtils.BaseGetAsync<string>(HttpUrl.WechatPay, new Dictionary<string, string> { { "orderNo", "NO1" } }, true, 30);

            Assert.False(response.IsSucceed);
            Assert.Null(response.Result);
            Assert.NotEqual(Config.TokenError, response.Message);
        }
    }
}
