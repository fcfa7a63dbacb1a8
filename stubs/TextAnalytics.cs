// Stand-in for Azure.AI.TextAnalytics (language detection, a cloud service not served by NuGet here):
// it makes no call and detects nothing.
using Azure;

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
        public TextAnalyticsClient(Uri endpoint, AzureKeyCredential credential) { }

        public DetectedLanguage DetectLanguage(string document) => new DetectedLanguage { Name = "", Iso6391Name = "" };
    }
}
