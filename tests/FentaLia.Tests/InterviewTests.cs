using FentaLia.Model;
using FentaLia.Sqlite;
using Newtonsoft.Json;
using WpfAppTest;
using WpfAppTest.Contant;

namespace FentaLia.Tests
{
    /// <summary>
    /// AI面试 / 实时面试：会话的保存与读回，AI总结的保存与读回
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
    }
}
