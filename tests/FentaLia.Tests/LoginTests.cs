using System.Text.Json.Nodes;
using FentaLia.Sqlite;
using FentaLia.Tests.Support;
using Newtonsoft.Json.Linq;
using WpfAppTest;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;

namespace FentaLia.Tests
{
    /// <summary>
    /// 登录与退出登录：PhoneLoginControl 发出的请求、登录成功后保存的数据，退出登录清除用户
    /// </summary>
    public class LoginTests
    {
        // PhoneLoginControl 登录：POST HttpUrl.Login（type=1 手机号+验证码），成功后保存用户、启动方式改为主界面
        [Fact]
        public async Task PhoneLoginPostsCodeAndStoresTheUser()
        {
            string oldStart = SettingTagUtils.GetKeyValue(Config.IsCreateLogin);
            using var server = new LocalServer(_ => (200,
                "{\"isSucceed\":true,\"message\":\"\",\"result\":{\"id\":\"u-login\",\"avatar\":\"head.png\",\"nickName\":\"Tom\",\"token\":\"tk1\"}}"));
            try
            {
                JsonObject json = new JsonObject
                {
                    {"type","1"},
                    { "account", "13800000000" }, {"country","86" },{ "verificationCode", "123456" }, { "code", "123456" },{"osRegister",OftenUtils.GetOsRegister() },
                };
                BaseResponse<LoginBean> baseResponse = await HttpUtils.BasePost<LoginBean>(json.ToString(), HttpUrl.Login, false, 30);
                Assert.True(baseResponse.IsSucceed);
                LoginBean bean = baseResponse.Result;
                await UserManager.Instance.InsertData(bean.Id, Config.True, bean.Avatar, bean.NickName, "", "", Config.TokenDesc + bean.Token);
                SettingTagUtils.UpdateAppConfig(Config.IsCreateLogin, Config.IsFalse);

                var request = Assert.Single(server.Requests);
                Assert.Equal(("POST", "/" + HttpUrl.Login), (request.Method, request.PathAndQuery));
                JObject body = JObject.Parse(request.Body);
                Assert.Equal(("1", "13800000000", "86", "123456"), ((string)body["type"], (string)body["account"], (string)body["country"], (string)body["verificationCode"]));

                var user = UserManager.Instance.GetBasicData();
                Assert.Equal(("u-login", 1, "Tom", "head.png", "Bearer tk1"), (user.UserId, user.IsLogin, user.NickName, user.Head, user.Token));
                Assert.True(await OftenUtils.IsLoginAsync());
                Assert.False(Convert.ToBoolean(SettingTagUtils.GetKeyValue(Config.IsCreateLogin)));
            }
            finally
            {
                SettingTagUtils.UpdateAppConfig(Config.IsCreateLogin, oldStart);
            }
        }

        // 退出登录 / 注销（MainWindow.IsLogout）：OftenUtils.ClearData 清除保存的用户
        [Fact]
        public async Task LogoutClearsTheStoredUser()
        {
            await UserManager.Instance.InsertData("u-logout", Config.True, "head.png", "Ann", "", "", "Bearer tk2");
            Assert.True(await OftenUtils.IsLoginAsync());

            OftenUtils.ClearData();

            for (int i = 0; i < 100 && await OftenUtils.IsLoginAsync(); i++)
            {
                await Task.Delay(50);
            }
            var user = UserManager.Instance.GetBasicData();
            Assert.Equal((0, "", ""), (user.IsLogin, user.Token, user.NickName));
            Assert.Equal("", await OftenUtils.GetTokenAsync());
        }

        // 手机登录页的国家列表来自 Json/country.json，默认区号 86 要在其中（否则下拉框无选中项）
        [Fact]
        public void CountryListHoldsTheDefaultAreaCode()
        {
            Assert.Contains(OftenUtils.getCountryList(), item => item.Value == "86");
        }
    }
}
