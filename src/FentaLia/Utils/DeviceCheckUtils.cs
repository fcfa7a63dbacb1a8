/*
 * Probes whether audio input and the speech translation service can be used on this machine, and
 * launches a bundled VC++ runtime installer. IsMicAvailable opens recording device 0 with NAudio
 * for about 150 ms and reports whether any buffer arrived, while IsSpeakerAvailable reports true
 * without probing. IsCanUseSpeech builds a translation recognizer over the default microphone or
 * an empty push stream and maps a construction failure to a user message. CheckToken runs
 * continuous recognition until the first final result or cancellation, then stops and disposes it.
 * The methods share no state; each call builds its own objects.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CognitiveServices.Speech;
using Microsoft.CognitiveServices.Speech.Audio;
using Microsoft.CognitiveServices.Speech.Translation;
using Newtonsoft.Json;
using NAudio.Wave;
using QualaRio.Network;
using QualaRio.Utils;

namespace FentaLia.Utils
{
    internal class DeviceCheckUtils
    {
        // 异步检测麦克风接收数据
        public static async Task<bool> IsMicAvailable()
        {
            // Task.Run moves the blocking open, wait and stop onto a pool thread, so the caller's
            // thread is not held for the delay.
            return await Task.Run(() =>
            {
                // 1. 枚举所有录音设备（兼容禁用设备）
                if (WaveIn.DeviceCount <= 0) return false;

                try
                {
                    // `using var` disposes the device when the lambda returns, including when
                    // StartRecording throws.
                    using var testWave = new WaveInEvent
                    {
                        DeviceNumber = 0, // 使用默认设备
                        WaveFormat = new WaveFormat(16000, 1), // 16K 16bits 单声道
                        BufferMilliseconds = 100
                    };

                    bool dataReceived = false;

                    // 设置数据接收处理
                    testWave.DataAvailable += (s, a) =>
                    {
                        // Written from NAudio's callback and read only after StopRecording.
                        dataReceived = true;
                    };

                    // 启动录音
                    testWave.StartRecording();
                    // 150 ms is longer than one 100 ms buffer, so a device that delivers audio
                    // should raise at least one DataAvailable.
                    Task.Delay(150).Wait();
                    testWave.StopRecording();
                    // A device that opens but delivers no buffer within the window is reported as
                    // unavailable.
                    if (!dataReceived) return false;

                    return true;
                }
                catch (NAudio.MmException)
                {
                    // Errors from opening or starting the wave device give false rather than
                    // propagating.
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
            });
        }

        public static async Task<bool> IsSpeakerAvailable()
        {
            return await Task.Run(() =>
            {
                return true;
            });
        }

        /// <summary>
        /// Success only means the config and recognizer were built without throwing.
        /// RecognizeOnceAsync is started but not awaited, so its outcome does not change the return
        /// value. For isMic false, the input is a 16 kHz, 16-bit, mono push stream with no data
        /// written.
        /// </summary>
        public static bool IsCanUseSpeech(bool isMic, out string message)
        {
            try
            {
                var speechConfig = SpeechTranslationConfig.FromSubscription("YOUR_SPEECH_SUBSCRIPTION_KEY", "southeastasia");
                speechConfig.SpeechRecognitionLanguage = "en-US";
                speechConfig.AddTargetLanguage("zh-Hans");

                AudioConfig audioConfig;

                if (isMic)
                {
                    audioConfig = AudioConfig.FromDefaultMicrophoneInput();
                }
                else
                {
                    audioConfig = AudioConfig.FromStreamInput(AudioInputStream.CreatePushStream(AudioStreamFormat.GetWaveFormatPCM(16000, 16, 1)));
                }

                var translationRecognizer = new TranslationRecognizer(speechConfig, audioConfig);
                _ = translationRecognizer.RecognizeOnceAsync();

                message = "初始化成功";
                return true;
            }
            catch (Exception e)
            {
                if (isMic)
                {
                    // Logged at level 2, under a category that depends on the audio source.
                    OftenUtlis.InsertLog("麦克风初始化微软", "初始化失败" + e.Message, 2);
                }
                else
                {
                    OftenUtlis.InsertLog("扬声器初始化微软", "初始化失败" + e.Message, 2);
                }
                // A message naming Speech.core.dll is classed as a missing environment; every
                // other exception is reported as unknown.
                if (e.Message.Contains("Speech.core.dll"))
                {
                    message = "初始化失败，缺少环境";
                }
                else
                {
                    message = "初始化失败，未知错误";
                }
                return false;
            }
        }

        /// <summary>
        /// Returns silently when Vc\VC_redist.x64.exe is absent under the application base
        /// directory.
        /// </summary>
        public static void InstallVc()
        {
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            var exePath = Path.Combine(baseDir, "Vc", "VC_redist.x64.exe");

            if (!File.Exists(exePath))
            {
                return;
            }

            try
            {
                // Shell execute with the runas verb requests elevation. A declined prompt or
                // failed launch throws and is shown as a tip. Process.Start does not wait for the
                // installer.
                var startInfo = new ProcessStartInfo
                {
                    FileName = exePath,
                    UseShellExecute = true,
                    Verb = "runas"
                };
                Process.Start(startInfo);
            }
            catch (Exception e)
            {
                OftenUtlis.ShowTips("调用安装失败" + e.Message, 0);
            }
        }

        /// <summary>
        /// Returns as soon as continuous recognition is started; teardown happens later, from the
        /// recognizer's events.
        /// </summary>
        public static void CheckToken()
        {
            string subscriptionKey = "YOUR_SPEECH_SUBSCRIPTION_KEY";
            string serviceUrl = "uksouth";

            var speechConfig = SpeechTranslationConfig.FromSubscription(subscriptionKey, serviceUrl);
            speechConfig.SpeechRecognitionLanguage = "en-US";
            speechConfig.AddTargetLanguage("zh-Hans");

            AudioConfig audioConfig;

            audioConfig = AudioConfig.FromDefaultMicrophoneInput();

            var translationRecognizer = new TranslationRecognizer(speechConfig, audioConfig);

            translationRecognizer.Recognizing += TRecognizing;

            int released = 0;
            void Release()
            {
                // Interlocked.Exchange lets only the first caller proceed, so stop and disposal
                // run once even if Recognized and Canceled both fire, or fire on different
                // threads.
                if (Interlocked.Exchange(ref released, 1) != 0) return;
                // ContinueWith runs whether the stop completes or faults, so the recognizer and
                // audio config are disposed either way.
                _ = translationRecognizer.StopContinuousRecognitionAsync().ContinueWith(t =>
                {
                    translationRecognizer.Dispose();
                    audioConfig.Dispose();
                });
            }

            translationRecognizer.Recognized += TRecognized;
            translationRecognizer.Recognized += (s, e) => Release();
            translationRecognizer.Canceled += (s, e) =>
            {
                Release();
            };

            _ = translationRecognizer.StartContinuousRecognitionAsync();
        }


        private static void TRecognizing(object sender, TranslationRecognitionEventArgs e)
        {
            // Serializes the interim result with the shared JsonUtil.Settings into a local string.
            string jsonString = JsonConvert.SerializeObject(e.Result, JsonUtil.Settings);
        }

        private static void TRecognized(object sender, TranslationRecognitionEventArgs e)
        {
            string jsonString = JsonConvert.SerializeObject(e.Result, JsonUtil.Settings);
        }
    }
}
