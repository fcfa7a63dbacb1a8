using System.Security.Cryptography;
using System.Text;
using FentaLia.Sqlite;
using FentaLia.Tests.Support;
using FentaLia.Utils;
using WpfAppTest;
using WpfAppTest.Common;
using WpfAppTest.Contant;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;

namespace FentaLia.Tests
{
    /// <summary>
    /// 语音翻译：会话保存与读回、声音来源、语言与发音人列表、语音服务 Token
    /// </summary>
    public class SpeechTests
    {
        // 快捷翻译（超精）一次会话：开始存语言，每句存一行，结束存记录；字幕记录页读回
        [Fact]
        public async Task QuickTranslationSessionIsReadBackAsARecord()
        {
            string createTime = Guid.NewGuid().ToString("N");
            await LanRecordsManager.Instance.UpdateData("日语", "ja-JP", "简体中文", "zh-Hans", "", Contants.Super, Config.SuperType);
            await HistoryListManager.Instance.InsertData("20260101120000", createTime, "こんにちは", "你好");
            await HistoryListManager.Instance.InsertData("20260101120005", createTime, "ありがとう", "谢谢");
            string name = Contants.Super + "20260101120010";
            await HistoryManager.Instance.UpdateData(createTime, "10s", "20260101120010", Config.AudioFilePath + createTime + "_Record.wav", name, Config.SuperType);

            var lan = LanRecordsManager.Instance.GetDataById(Config.SuperType);
            Assert.Equal(("ja-JP", "zh-Hans"), (lan.FromKey, lan.ToKey));
            var record = Assert.Single(HistoryManager.Instance.GetData(), x => x.KeyId == createTime);
            Assert.Equal((name, "10s", Config.SuperType), (record.Name, record.TotalTime, record.Type));
            Assert.Equal(new[] { ("こんにちは", "你好"), ("ありがとう", "谢谢") },
                HistoryListManager.Instance.GetData(createTime).Select(x => (x.OriginalText, x.TranslateText)));
        }

        // 声音设置选麦克风/系统声音，翻译窗口按它决定录哪一路
        [Fact]
        public async Task SoundSettingDecidesMicrophoneOrSystemSound()
        {
            await SetBasicManager.Instance.SetMic(Config.True);
            Assert.True(await OftenUtils.IsMicAsync());

            await SetBasicManager.Instance.SetMic(Config.False);
            Assert.False(await OftenUtils.IsMicAsync());
        }

        // 听译/耳机翻译：每个可选的目标语言都有发音人（含默认的 en 与 zh-Hans）
        [Fact]
        public void EveryTargetLanguageOfTheVoiceWindowsHasAVoice()
        {
            var targets = OftenUtils.getVoiceToList().Select(x => x.Value).ToList();
            Assert.Contains("en", targets);
            foreach (string key in targets.Append("zh-Hans"))
            {
                Assert.NotEmpty(OftenUtils.getVoiceList(key));
            }
            Assert.Empty(OftenUtils.getVoiceList("xx"));
        }

        // 快捷翻译的源/目标互换：互换后的语言都在对方列表里
        [Fact]
        public void LanguageSwapLandsOnLanguagesOfTheOtherList()
        {
            var from = OftenUtils.getSuperFromList();
            var to = OftenUtils.getSuperToList();
            Assert.All(to, x => Assert.Contains(from, f => f.Value == x.ChangeValue));
            Assert.All(from.Where(x => !string.IsNullOrEmpty(x.ChangeValue)), x => Assert.Contains(to, t => t.Value == x.ChangeValue));
        }

        // 开始识别前取语音服务 Token：后端给的 Key 解密后就是识别用的 Token
        [Fact]
        public async Task SpeechTokenFromBackendIsDecrypted()
        {
            using var server = new LocalServer(_ => (200, "{\"isSucceed\":true,\"result\":{\"key\":\"" + EncryptForTest("tok-123") + "\",\"area\":\"eastasia\"}}"));

            var response = await HttpUtils.BaseGetAsync<DefaultKeyBean>(HttpUrl.GetWrToken);

            Assert.True(response.IsSucceed);
            Assert.Equal(("tok-123", "eastasia"), (Encrypt.DecryptStr(response.Result.Key), response.Result.Area));
            Assert.Equal("/" + HttpUrl.GetWrToken, Assert.Single(server.Requests).PathAndQuery);
        }

        // 后端拒绝给 Token：窗口据此提示连接失败，不开始识别
        [Fact]
        public async Task RefusedSpeechTokenIsNotSucceeded()
        {
            using var server = new LocalServer(_ => (200, "{\"isSucceed\":false,\"message\":\"no\",\"result\":null}"));

            var response = await HttpUtils.BaseGetAsync<DefaultKeyBean>(HttpUrl.GetWrToken);

            Assert.False(response.IsSucceed);
            Assert.Null(response.Result);
        }

        private static string EncryptForTest(string text)
        {
            using var aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes("YOUR_32_BYTE_AES_KEY_PLACEHOLDER");
            aes.IV = Encoding.UTF8.GetBytes("YOUR_16B_IV_HERE");
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length));
        }
    }
}
