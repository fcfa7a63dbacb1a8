// Stand-in for the Azure speech service SDK (Microsoft.CognitiveServices.Speech.Translation): a cloud
// service, not served by NuGet here. Sessions start and stop; no text or translation comes from it.
using Microsoft.CognitiveServices.Speech.Audio;

namespace Microsoft.CognitiveServices.Speech.Translation
{
    public class TranslationRecognitionResult
    {
        public string Text { get; init; } = "";
        public IReadOnlyDictionary<string, string> Translations { get; init; } = new Dictionary<string, string>();
    }

    public class TranslationRecognitionEventArgs : EventArgs
    {
        public TranslationRecognitionResult Result { get; init; } = new TranslationRecognitionResult();
    }

    public class TranslationRecognitionCanceledEventArgs : TranslationRecognitionEventArgs
    {
    }

    public class TranslationRecognizer : RecognizerBase
    {
        public TranslationRecognizer(SpeechTranslationConfig config, AudioConfig audioConfig)
        {
            AuthorizationToken = config.AuthorizationToken;
        }

        public TranslationRecognizer(SpeechTranslationConfig config, AutoDetectSourceLanguageConfig autoDetectSourceLanguageConfig, AudioConfig audioConfig)
            : this(config, audioConfig)
        {
        }

        /// <summary>
        /// None of these events is raised in this stub, whereas the Speech SDK raises them with
        /// recognized text, translations and cancellations.
        /// </summary>
        public event EventHandler<TranslationRecognitionEventArgs>? Recognizing;
        public event EventHandler<TranslationRecognitionEventArgs>? Recognized;
        public event EventHandler<TranslationRecognitionCanceledEventArgs>? Canceled;

        /// <summary>识别一次：没有语音服务，结果为空</summary>
        public Task<TranslationRecognitionResult> RecognizeOnceAsync() => Task.FromResult(new TranslationRecognitionResult());
    }
}
