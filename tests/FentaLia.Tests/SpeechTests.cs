/*
 * Tests speech translation: the sound-source setting as read back by IsMicAsync, the voice-window
 * language lists and their voices, the swap mapping between the quick-translation lists, and
 * fetching the speech-service token. The token tests run a LocalServer whose reply carries a key
 * built by EncryptForTest, so decrypting it must give back the expected token. The last test
 * registers one listener and then starts and stops twice, to check that the callback still arrives
 * after a stop.
 */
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
        // 声音设置选麦克风/系统声音，翻译窗口按它决定录哪一路
        [Fact]
        public async Task SoundSettingDecidesMicrophoneOrSystemSound()
        {
            // The setting is switched to true and then to false, so a setting stuck at either
            // value fails one of the two asserts.
            await SetBasicManager.Instance.SetMic(Config.True);
            Assert.True(await OftenUtils.IsMicAsync());

            await SetBasicManager.Instance.SetMic(Config.False);
            Assert.False(await OftenUtils.IsMicAsync());
        }

        // 听译/耳机翻译：每个可选的目标语言都有发音人（含默认的 en 与 zh-Hans，耳机翻译的法语、德语）
        [Fact]
        public void EveryTargetLanguageOfTheVoiceWindowsHasAVoice()
        {
            // Merges the values of both target lists; duplicates do no harm, since each value is
            // only checked for a non-empty voice list.
            var targets = OftenUtils.getVoiceToList().Select(x => x.Value).Concat(OftenUtils.getSuperToList().Select(x => x.Value)).ToList();
            Assert.Contains("en", targets);
            // zh-Hans is appended explicitly, so the test does not depend on it appearing in
            // either list.
            foreach (string key in targets.Append("zh-Hans"))
            {
                Assert.NotEmpty(OftenUtils.getVoiceList(key));
            }
            // An unknown code must yield an empty list rather than an exception.
            Assert.Empty(OftenUtils.getVoiceList("xx"));
        }

        // 快捷翻译的源/目标互换：互换后的语言都在对方列表里
        [Fact]
        public void LanguageSwapLandsOnLanguagesOfTheOtherList()
        {
            var from = OftenUtils.getSuperFromList();
            var to = OftenUtils.getSuperToList();
            // The swap is checked in both directions; sources with a null or empty ChangeValue are
            // exempt from the reverse check.
            Assert.All(to, x => Assert.Contains(from, f => f.Value == x.ChangeValue));
            Assert.All(from.Where(x => !string.IsNullOrEmpty(x.ChangeValue)), x => Assert.Contains(to, t => t.Value == x.ChangeValue));
        }

        // 开始识别前取语音服务 Token：后端给的 Key 解密后就是识别用的 Token
        [Fact]
        public async Task SpeechTokenFromBackendIsDecrypted()
        {
            // Every request gets the same successful reply, with the key encrypted by
            // EncryptForTest and the area eastasia.
            using var server = new LocalServer(_ => (200, "{\"isSucceed\":true,\"result\":{\"key\":\"" + EncryptForTest("tok-123") + "\",\"area\":\"eastasia\"}}"));

            var response = await HttpUtils.BaseGetAsync<DefaultKeyBean>(HttpUrl.GetWrToken);

            Assert.True(response.IsSucceed);
            Assert.Equal(("tok-123", "eastasia"), (Encrypt.DecryptStr(response.Result.Key), response.Result.Area));
            // Exactly one request arrived, at the root path plus GetWrToken, which shows the call
            // used the redirected BaseUrl.
            Assert.Equal("/" + HttpUrl.GetWrToken, Assert.Single(server.Requests).PathAndQuery);
        }

        // 听译（OVoiceWindow）只在构造时注册一次回调：停止后再开始，取到的 token 仍回到窗口
        [Fact]
        public async Task SecondStartAfterStopStillReachesTheWindow()
        {
            using var server = new LocalServer(_ => (200, "{\"isSucceed\":true,\"result\":{\"key\":\"" + EncryptForTest("tok") + "\",\"area\":\"eastasia\"}}"));
            var window = new TokenListener();
            // The listener is registered only once, before both rounds, so round two passes only
            // if stopping keeps the registration.
            TcMicrosoftManager.Instance.SetOnMicrosoftListener(window);

            for (int start = 1; start <= 2; start++)
            {
                TcMicrosoftManager.Instance.StartTokenRefresh(4, true);
                // Polls up to 50 times at 100 ms, about 5 seconds, until this round's callback has
                // arrived; round two waits for a second entry.
                for (int i = 0; i < 50 && window.Areas.Count < start; i++) await Task.Delay(100);
                await TcMicrosoftManager.Instance.StopRecognizer(true);
            }

            Assert.Equal(new[] { "eastasia", "eastasia" }, window.Areas);
        }

        private class TokenListener : TcMicrosoftManager.IOnMicrosoftListener
        {
            public List<string> Areas { get; } = new();
            /// <summary>
            /// Only the area is recorded; isInit is ignored, and the other callbacks do nothing.
            /// </summary>
            public void OnTokenSuccess(string area, bool isInit) => Areas.Add(area);
            public void OnRecognizer(long id, string originalText, string translateText, bool isLast) { }
            public void OnError(int type) { }
        }

        private static string EncryptForTest(string text)
        {
            using var aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes("YOUR_32_BYTE_AES_KEY_PLACEHOLDER");
            aes.IV = Encoding.UTF8.GetBytes("YOUR_16B_IV_HERE");
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            // Encodes the text as UTF-8, encrypts it with AES using this key and IV under the
            // default mode and padding, and returns Base64; DecryptStr must reverse this for the
            // asserts to hold.
            return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length));
        }
    }
}
