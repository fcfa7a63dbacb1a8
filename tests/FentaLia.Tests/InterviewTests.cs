using FentaLia.HttpUtis;
using FentaLia.Model;
using FentaLia.Properties;
using FentaLia.Sqlite;
using FentaLia.Tests.Support;
using Newtonsoft.Json;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using WpfAppTest;
using WpfAppTest.Contant;

namespace FentaLia.Tests
{
    /// <summary>
    /// AI面试 / 实时面试：会话的保存与读回，AI回答的请求与读取
    /// </summary>
    public class InterviewTests
    {
        private static string NewKey() => Guid.NewGuid().ToString("N");

        // 面试中每句识别结果写入 HistoryList，每 10 秒 AddHistory 以同一个 CreateTime 更新记录：只留一条，时长为最新
        [Fact]
        public async Task InterviewSessionIsOneRecordUpdatedWhileItRuns()
        {
            string createTime = NewKey();
            string name = $"{Contants.AnswerSuper}(普通){createTime}";
            await HistoryListManager.Instance.InsertData("20260101100001", createTime, "Tell me about yourself.", "");
            await HistoryManager.Instance.UpdateData(createTime, "10s", "20260101100010", "a.wav", name, Config.AnswerType);
            await HistoryListManager.Instance.InsertData("20260101100012", createTime, "Why this company?", "");
            await HistoryManager.Instance.UpdateData(createTime, "20s", "20260101100020", "a.wav", name, Config.AnswerType);

            var record = Assert.Single(HistoryManager.Instance.GetData(), x => x.KeyId == createTime);
            Assert.Equal(("20s", name, Config.AnswerType), (record.TotalTime, record.Name, record.Type));
            Assert.Equal(new[] { "Tell me about yourself.", "Why this company?" }, HistoryListManager.Instance.GetData(createTime).Select(x => x.OriginalText));
        }

        // AiWindow：没有摘要时显示 AiTipsControl，生成后保存，下次直接由 AiResultControl 读出
        [Fact]
        public async Task GeneratedSummaryIsShownNextTime()
        {
            string keyId = NewKey();
            Assert.Null(AiSummaryManager.Instance.GetRecordById(keyId));

            await AiSummaryManager.Instance.InsertData(keyId, JsonConvert.SerializeObject(new AiAnswer { Content = "候选人介绍了项目经验" }));

            string json = AiSummaryManager.Instance.GetRecordById(keyId);
            Assert.Equal("候选人介绍了项目经验", JsonConvert.DeserializeObject<AiAnswer>(json)!.Content);
        }
    

        // 按 NormalControl/TranslateControl 的“回答”：POST NewHttpURL + AiAnswer，逐行去掉 "data:" 读 NewResponse<AiAnswer>，code 非 0 或无 data 即停
        private static async Task<(List<string?> Parts, NewResponse<AiAnswer>? Last)> AskAi(string question)
        {
            var content = new StringContent(new JsonObject
            {
                ["txt"] = question,
                ["trans_language"] = "",
                ["original_language"] = "英语（美国）",
                ["role"] = Settings.Default.AiRole ?? "",
            }.ToString(), Encoding.UTF8, "application/json");
            using var request = new HttpRequestMessage(HttpMethod.Post, HttpUrl.NewHttpURL + HttpUrl.AiAnswer) { Content = content };
            using var client = new HttpClient();
            using var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
            using var reader = new StreamReader(await response.Content.ReadAsStreamAsync());
            List<string?> parts = new();
            NewResponse<AiAnswer>? last = null;
            while (await reader.ReadLineAsync() is string line)
            {
                last = JsonConvert.DeserializeObject<NewResponse<AiAnswer>>(line.StartsWith("data:") ? line[5..].Trim() : line);
                if (last == null || last.Code != 0 || last.Data == null) break;
                parts.Add(last.Data.Content);
            }
            return (parts, last);
        }

        // AiRoleWindow 保存的角色随问题发给后端；流式回答按段读回（"@@" 为分段），以 code 非 0 结束
        [Fact]
        public async Task AiAnswerCarriesQuestionAndSavedRoleAndIsReadPartByPart()
        {
            Settings.Default.AiRole = "Java开发面试者";
            Settings.Default.Save();
            Settings.Default.Reload();
            using var server = new LocalServer(_ => (200,
                "data: {\"code\":0,\"data\":{\"content\":\"I have five\"}}\n" +
                "data: {\"code\":0,\"data\":{\"content\":\" years.\"}}\n" +
                "data: {\"code\":0,\"data\":{\"content\":\"@@\"}}\n" +
                "data: {\"code\":1,\"msg\":\"\"}\n"));

            var (parts, last) = await AskAi("Tell me about yourself");

            Assert.Equal(new[] { "I have five", " years.", "@@" }, parts);
            Assert.True(last!.Code != 0 && string.IsNullOrEmpty(last.Msg));
            var sent = Assert.Single(server.Requests);
            Assert.Equal(("POST", "/" + HttpUrl.AiAnswer), (sent.Method, sent.PathAndQuery));
            var body = JsonNode.Parse(sent.Body)!;
            Assert.Equal(("Tell me about yourself", "Java开发面试者"), (body["txt"]!.GetValue<string>(), body["role"]!.GetValue<string>()));
        }

        // 后端拒绝回答（如余额不足）：第一行即 code 非 0，不再读后面的内容，提示其 msg
        [Fact]
        public async Task RefusedAnswerStopsAtTheErrorAndKeepsItsMessage()
        {
            using var server = new LocalServer(_ => (200,
                "data: {\"code\":1001,\"msg\":\"余额不足，请充值\",\"data\":null}\n" +
                "data: {\"code\":0,\"data\":{\"content\":\"late\"}}\n"));

            var (parts, last) = await AskAi("Why this company?");

            Assert.Empty(parts);
            Assert.Equal((1001, "余额不足，请充值"), (last!.Code, last.Msg));
        }
    }
}
