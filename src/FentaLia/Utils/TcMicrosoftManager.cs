/*
 * Drives Azure speech translation for one window at a time through a single shared instance.
 * StartTokenRefresh fetches an authorization token and region at once, then again every 9 minutes.
 * Each fetch pushes the new token into a running recognizer and reports through the listener.
 * StartRecognizer uses the region and token stored by that fetch, so it belongs after
 * OnTokenSuccess. It listens to the default microphone or to system playback and streams partial
 * and final results back through the listener. StopRecognizer ends the session and can also stop
 * the refresh timer.
 */
using Microsoft.CognitiveServices.Speech;
using Microsoft.CognitiveServices.Speech.Audio;
using Microsoft.CognitiveServices.Speech.Translation;
using NAudio.Wave;
using QualaRio.Network;
using QualaRio.Utils;
using WpfAppTest.Contant;
using WpfAppTest.Model;

namespace FentaLia.Utils
{
    /// <summary>
    /// 微软同传：取 token（定时刷新）、按功能的语言记录开始/停止识别翻译，结果回调给窗口
    /// </summary>
    public class TcMicrosoftManager
    {
        /// <summary>
        /// Callbacks come from timer and speech SDK threads, so they may arrive off the UI thread.
        /// </summary>
        public interface IOnMicrosoftListener
        {
            void OnTokenSuccess(string area, bool isInit);
            void OnRecognizer(long id, string originalText, string translateText, bool isLast);
            /// <summary>type 1 取 token 失败，2 识别出错</summary>
            void OnError(int type);
        }

        private static readonly Lazy<TcMicrosoftManager> _instance = new(() => new TcMicrosoftManager());
        public static TcMicrosoftManager Instance => _instance.Value;

        private IOnMicrosoftListener? listener;
        private System.Threading.Timer? tokenTimer;
        private TranslationRecognizer? recognizer;
        private WasapiLoopbackCapture? capture;
        private int functionType;
        private bool isMic;
        private string token = "";
        private string area = "";
        /// <summary>
        /// Sentence counter: partial results report the current value, and each final result
        /// reports it and then advances it, so all results of one sentence share an id.
        /// </summary>
        private long recognizerId;

        public void SetOnMicrosoftListener(IOnMicrosoftListener listener)
        {
            this.listener = listener;
        }

        /// <summary>
        /// 取 token，之后每 9 分钟刷新一次（token 10 分钟过期）
        /// </summary>
        public void StartTokenRefresh(int functionType, bool isMic)
        {
            this.functionType = functionType;
            this.isMic = isMic;
            // Disposes any earlier timer, so a repeated call replaces the earlier refresh loop
            // instead of adding a second one.
            DestroyTokenScheduler();
            // Captured by the timer callback: the first fetch reports isInit true, and every later
            // fetch reports false.
            bool isInit = true;
            tokenTimer = new System.Threading.Timer(async _ =>
            {
                await GetToken(isInit);
                isInit = false;
            }, null, TimeSpan.Zero, TimeSpan.FromMinutes(9));
        }

        private async Task GetToken(bool isInit)
        {
            try
            {
                DefaultKeyBean result = await NetworkManager.GetAsync<DefaultKeyBean>(HttpUrl.GetWrToken, null);
                // The token and region are kept in fields for StartRecognizer. A running
                // recognizer gets the new token in place, so the session continues without
                // restarting.
                token = Encrypt.DecryptStr(result.Key);
                area = result.Area;
                if (recognizer != null)
                {
                    recognizer.AuthorizationToken = token;
                }
                listener?.OnTokenSuccess(area, isInit);
            }
            catch (Exception e)
            {
                OftenUtlis.InsertLog("微软同传获取token失败", e.ToString());
                // Any failure, whether network or decryption, is logged and reported as error type
                // 1. The previous token and region stay as they were.
                listener?.OnError(1);
            }
        }

        public async Task StartRecognizer()
        {
            // The language comes from the record saved for the functionType given at the last
            // StartTokenRefresh.
            var lan = UserUtils.GetLanRecord(functionType);
            var config = SpeechTranslationConfig.FromEndpoint(new Uri($"wss://{area}.stt.speech.microsoft.com/speech/universal/v2"));
            config.AuthorizationToken = token;
            // Only a missing record or a null FromKey falls back to en-US; an empty FromKey is
            // passed as is. ToKey falls back to zh-Hans when it is null or empty.
            config.SpeechRecognitionLanguage = lan?.FromKey ?? "en-US";
            config.AddTargetLanguage(string.IsNullOrEmpty(lan?.ToKey) ? "zh-Hans" : lan.ToKey);
            AudioConfig audioConfig;
            if (isMic)
            {
                audioConfig = AudioConfig.FromDefaultMicrophoneInput();
            }
            else
            {
                // The push stream format must match the loopback capture format set below (16 kHz,
                // 16-bit, mono), since raw bytes are written straight through.
                PushAudioInputStream pushStream = AudioInputStream.CreatePushStream(AudioStreamFormat.GetWaveFormatPCM(16000, 16, 1));
                audioConfig = AudioConfig.FromStreamInput(pushStream);
                capture = new WasapiLoopbackCapture { WaveFormat = new WaveFormat(16000, 16, 1) };
                // Only the first BytesRecorded bytes of the buffer hold new audio, so just those
                // are copied into the stream.
                capture.DataAvailable += (s, a) => pushStream.Write(a.Buffer.Take(a.BytesRecorded).ToArray());
                // Closing the push stream when capture stops tells the recognizer that the audio
                // input has ended.
                capture.RecordingStopped += (s, a) => pushStream.Close();
                capture.StartRecording();
            }
            recognizer = new TranslationRecognizer(config, audioConfig);
            // Partial hypotheses keep the current id and pass isLast false. Only the first
            // translation is used, since a single target language was added, and "" is sent when
            // none is present.
            recognizer.Recognizing += (s, e) => listener?.OnRecognizer(recognizerId, e.Result.Text, e.Result.Translations.Values.FirstOrDefault() ?? "", false);
            // Post-increment: a final result with id 3 is reported as 3, and the next sentence's
            // partials then use 4.
            recognizer.Recognized += (s, e) => listener?.OnRecognizer(recognizerId++, e.Result.Text, e.Result.Translations.Values.FirstOrDefault() ?? "", true);
            // Every cancellation is reported as error type 2, whatever its reason.
            recognizer.Canceled += (s, e) => listener?.OnError(2);
            await recognizer.StartContinuousRecognitionAsync();
        }

        /// <summary>
        /// 停止识别；isDestroy 时同时停止刷新 token（回调留给窗口下次开始时用）
        /// </summary>
        public async Task StopRecognizer(bool isDestroy)
        {
            // Stopping capture raises RecordingStopped, which closes the push stream feeding the
            // recognizer.
            capture?.StopRecording();
            capture = null;
            if (recognizer != null)
            {
                await recognizer.StopContinuousRecognitionAsync();
                recognizer.Dispose();
                recognizer = null;
            }
            // Without isDestroy the token keeps refreshing, so StartRecognizer can be called again
            // with a current token.
            if (isDestroy)
            {
                DestroyTokenScheduler();
            }
        }

        public void DestroyTokenScheduler()
        {
            tokenTimer?.Dispose();
            tokenTimer = null;
        }
    }
}
