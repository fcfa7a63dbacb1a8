// Stand-in for Azure.AI.TextAnalytics (language detection, a cloud service not served by NuGet here):
// it makes no call and hands the detection on to the offline SearchPioneer.Lingua detector.
using Azure;
using Lingua;

namespace Azure.AI.TextAnalytics
{
    public struct DetectedLanguage
    {
        public string Name { get; init; }
        public string Iso6391Name { get; init; }
        public double ConfidenceScore { get; init; }
    }

    public class TextAnalyticsClient
    {
        private static readonly Lazy<LanguageDetector> detector = new(() => LanguageDetectorBuilder.FromAllLanguages().Build());

        public TextAnalyticsClient(Uri endpoint, AzureKeyCredential credential) { }

        public DetectedLanguage DetectLanguage(string document)
        {
            var language = detector.Value.DetectLanguageOf(document);
            var confidences = detector.Value.ComputeLanguageConfidenceValues(document);
            return new DetectedLanguage
            {
                Name = language.ToString(),
                Iso6391Name = LanguageInfo.IsoCode6391(language).ToString().ToLowerInvariant(),
                ConfidenceScore = confidences.TryGetValue(language, out var value) ? value : 0
            };
        }
    }
}
