using FentaLia.Sqlite;
using FentaLia.Tests.Support;
using WpfAppTest;
using WpfAppTest.Contant;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;

namespace FentaLia.Tests
{
    /// <summary>
    /// 截图翻译、图片翻译、文档翻译：请求、回复的读取、存下的记录
    /// </summary>
    public class ImageTests
    {
        private static Task Login() =>
            UserManager.Instance.InsertData("u1", Config.True, "", "Tom", "", "", "Bearer img");

        private static string NewFile(string dir, string ext)
        {
            string path = Path.Combine(dir, Guid.NewGuid().ToString("N") + ext);
            File.WriteAllBytes(path, [0x89, 0x50, 0x4E, 0x47, 1, 2, 3]);
            return path;
        }

        private const string ImageReply = "{\"isSucceed\":true,\"message\":\"ok\",\"result\":{\"data\":{\"sumSrc\":\"hello\\nworld\",\"sumDst\":\"你好\\n世界\",\"pasteImg\":\"aGk=\","
            + "\"content\":[{\"src\":\"hello\",\"dst\":\"你好\",\"points\":[{\"x\":10,\"y\":20},{\"x\":110,\"y\":20},{\"x\":110,\"y\":45},{\"x\":10,\"y\":45}]}]}}}";

        // 图片翻译：ImageTranslateWindow 以 multipart 上传图片（带登录 Token），读出译图与原文/译文
        [Fact]
        public async Task ImageTranslationIsUploadedAsMultipartAndRead()
        {
            await Login();
            string image = NewFile(Config.ImageFilePath, ".png");
            using var server = new LocalServer(_ => (200, ImageReply));

            var reply = await HttpUtils.BasePostFile<ScreenTranslateBean>(HttpUrl.TranslateImage + "from=en&to=zh&paste=1&type=5", image, true);

            var request = Assert.Single(server.Requests);
            Assert.Equal(("POST", "/" + HttpUrl.TranslateImage + "from=en&to=zh&paste=1&type=5"), (request.Method, request.PathAndQuery));
            Assert.Equal("Bearer img", request.Headers["Authorization"]);
            Assert.Contains("name=\"file\"", request.Body);
            Assert.True(reply.IsSucceed);
            Assert.Equal(("aGk=", "hello\nworld", "你好"), (reply.Result.Data.PasteImg, reply.Result.Data.SumSrc, reply.Result.Data.Content[0].Dst));
        }

        // 上传被拒（非200）：不算成功、没有结果（不存历史），提示网络异常而不是登录失效
        [Fact]
        public async Task RejectedUploadGivesNoResult()
        {
            await Login();
            string image = NewFile(Config.ImageFilePath, ".png");
            using var server = new LocalServer(_ => (413, "too large"));

            var reply = await HttpUtils.BasePostFile<ScreenTranslateBean>(HttpUrl.TranslateImage + "from=auto&to=zh&paste=1&type=5", image, true);

            Assert.False(reply.IsSucceed);
            Assert.Null(reply.Result);
            Assert.False(string.IsNullOrEmpty(reply.Message));
            Assert.NotEqual(Config.TokenError, reply.Message);
        }
    }
}
