// Stand-in for the Azure speech service SDK (Microsoft.CognitiveServices.Speech): a cloud service,
// not served by NuGet here. Sessions start and stop, events can be subscribed; no text or audio comes from it.
namespace Microsoft.CognitiveServices.Speech
{
    public enum SpeechSynthesisOutputFormat
    {
        Raw16Khz16BitMonoPcm,
    }

    public class SpeechConfig
    {
        public string Region { get; protected set; } = "";
        public string AuthorizationToken { get; set; } = "";
        public string SpeechRecognitionLanguage { get; set; } = "";
        public string SpeechSynthesisVoiceName { get; set; } = "";
        public SpeechSynthesisOutputFormat OutputFormat { get; private set; }

        public static SpeechConfig FromAuthorizationToken(string authorizationToken, string region)
            => new SpeechConfig { AuthorizationToken = authorizationToken, Region = region };

        public void SetSpeechSynthesisOutputFormat(SpeechSynthesisOutputFormat format) => OutputFormat = format;
    }

    public class SpeechTranslationConfig : SpeechConfig
    {
        public string SubscriptionKey { get; private set; } = "";
        public Uri? Endpoint { get; private set; }
        public List<string> TargetLanguages { get; } = new List<string>();

        public static new SpeechTranslationConfig FromAuthorizationToken(string authorizationToken, string region)
            => new SpeechTranslationConfig { AuthorizationToken = authorizationToken, Region = region };

        public static SpeechTranslationConfig FromSubscription(string subscriptionKey, string region)
            => new SpeechTranslationConfig { SubscriptionKey = subscriptionKey, Region = region };

        public static SpeechTranslationConfig FromEndpoint(Uri endpoint)
            => new SpeechTranslationConfig { Endpoint = endpoint };

        public void AddTargetLanguage(string language) => TargetLanguages.Add(language);
    }

    public class AutoDetectSourceLanguageConfig
    {
        public static AutoDetectSourceLanguageConfig FromOpenRange() => new AutoDetectSourceLanguageConfig();
    }

    public class SpeechRecognitionResult
    {
        public string Text { get; init; } = "";
    }

    public class SpeechRecognitionEventArgs : EventArgs
    {
        public SpeechRecognitionResult Result { get; init; } = new SpeechRecognitionResult();
    }

    /// <summary>识别会话：开始/停止只记录状态，不产生任何文字</summary>
    public abstract class RecognizerBase : IDisposable
    {
        public string AuthorizationToken { get; set; } = "";
        public bool IsRunning { get; private set; }

        public Task StartContinuousRecognitionAsync()
        {
            IsRunning = true;
            return Task.CompletedTask;
        }

        public Task StopContinuousRecognitionAsync()
        {
            IsRunning = false;
            return Task.CompletedTask;
        }

        public void Dispose() => IsRunning = false;
    }

    public class SpeechRecognizer : RecognizerBase
    {
        /// <summary>
        /// The audio config is ignored here, whereas a Speech SDK recognizer takes its audio from
        /// it, such as the default microphone or a push stream.
        /// </summary>
        public SpeechRecognizer(SpeechConfig config, Audio.AudioConfig audioConfig)
        {
            AuthorizationToken = config.AuthorizationToken;
        }

        /// <summary>
        /// Neither event is ever raised in this stub, whereas the Speech SDK raises Recognizing
        /// with partial text and Recognized with final text while recognition runs.
        /// </summary>
        public event EventHandler<SpeechRecognitionEventArgs>? Recognizing;
        public event EventHandler<SpeechRecognitionEventArgs>? Recognized;
    }

    public class SpeechSynthesizer : IDisposable
    {
        public SpeechSynthesizer(SpeechConfig config)
        {
            AuthorizationToken = config.AuthorizationToken;
        }

        public string AuthorizationToken { get; set; }

        /// <summary>不合成任何声音</summary>
        public Task SpeakTextAsync(string text) => Task.CompletedTask;

        public void Dispose() { }
    }
}
