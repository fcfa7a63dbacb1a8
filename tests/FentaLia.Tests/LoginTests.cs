using FentaLia.Sqlite;
using WpfAppTest;
using WpfAppTest.Common;

namespace FentaLia.Tests
{
    /// <summary>
    /// 登录与退出登录：PhoneLoginControl 发出的请求、登录成功后保存的数据，退出登录清除用户
    /// </summary>
    public class LoginTests
    {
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
