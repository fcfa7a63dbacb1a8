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

        // 图片翻译：ImageTranslateWindow 上传图片，ImageTranslateResultWindow 存历史，HistoryImageTranslateWindow 读回
        [Fact]
        public async Task ImageTranslationIsUploadedReadAndKeptInHistory()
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
            var data = reply.Result.Data;
            await HistoryImageManager.Instance.InsertData(Contants.Picture, "20260105000000", "英语=>中文", image, data.PasteImg, data.SumSrc, data.SumDst);

            var kept = HistoryImageManager.Instance.GetDataById(HistoryImageManager.Instance.GetData()[0].Id);
            Assert.Equal(("英语=>中文", image, "aGk=", "hello\nworld", "你好\n世界"),
                (kept.LanDesc, kept.OriginalImgPath, kept.TranslateImgBase, kept.OriginalText, kept.TranslateText));
        }

        // 截图翻译：ScreenCutWindow 用记下的语言上传截图，ShowImageWindow 按每段的左上/右下角摆放译文
        [Fact]
        public async Task ScreenTranslationUsesTheKeptLanguagesAndReadsTheBoxes()
        {
            await Login();
            await LanRecordsManager.Instance.UpdateData("英语", "en", "日语", "jp", "", Contants.Screen, Config.ScreenType);
            var lan = LanRecordsManager.Instance.GetDataById(Config.ScreenType);
            string cut = NewFile(Config.ScreenCutPath, ".png");
            using var server = new LocalServer(_ => (200, ImageReply));

            var reply = await HttpUtils.BasePostFile<ScreenTranslateBean?>(HttpUrl.TranslateImage + "from=" + lan.FromKey + "&to=" + lan.ToKey + "&paste=2&type=13", cut, true);

            Assert.EndsWith("?from=en&to=jp&paste=2&type=13", Assert.Single(server.Requests).PathAndQuery);
            var box = Assert.Single(reply.Result.Data.Content);
            Assert.Equal(("你好", 10, 20, 110, 45), (box.Dst, box.Points[0].X, box.Points[0].Y, box.Points[2].X, box.Points[2].Y));
        }

        // 文档翻译：DocumentWindow 上传得到文档 id 记为翻译中，查询状态后记下下载地址和价格
        [Fact]
        public async Task DocumentUploadAndStateCheckAreKept()
        {
            await Login();
            string doc = NewFile(Path.GetTempPath(), ".docx");
            string docId = Guid.NewGuid().ToString("N");
            using var server = new LocalServer(r => r.Method == "POST"
                ? (200, "{\"isSucceed\":true,\"result\":\"" + docId + "\"}")
                : (200, "{\"isSucceed\":true,\"result\":{\"status\":\"Succeeded\",\"url\":\"http://files/a.docx\",\"price\":3}}"));

            var upload = await HttpUtils.BasePostFile<string>(HttpUrl.TranslateDoc + "source=EN&to=ZH", doc, true);
            await DocRecordsManager.Instance.UpdateData(upload.Result, "a.docx", "2026-01-05 10:00:00", "英语", "中文", "翻译中", "计算中", Config.FILE_INCOMPLETE);
            Assert.Equal(Config.FILE_INCOMPLETE, DocRecordsManager.Instance.GetDataByLast().Status);

            var state = await HttpUtils.BaseGetAsync<DocumentState>(HttpUrl.CheckDocument, new Dictionary<string, string> { { "id", upload.Result } }, true, 30);
            await DocRecordsManager.Instance.UpdateData(upload.Result, "", "", "", "", state.Result.Url, state.Result.Price.ToString() + "点", state.Result.Status);

            Assert.Equal("/" + HttpUrl.CheckDocument + "?id=" + docId, server.Requests.Last().PathAndQuery);
            var last = DocRecordsManager.Instance.GetDataByLast();
            Assert.Equal((docId, "a.docx", "http://files/a.docx", "3点", Config.FILE_SUCCESS), (last.DocId, last.FileName, last.DownloadUrl, last.Price, last.Status));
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
