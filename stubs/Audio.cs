// Stand-in for the Azure speech service SDK (Microsoft.CognitiveServices.Speech.Audio): a cloud service,
// not served by NuGet here. Audio handed to it goes nowhere.
namespace Microsoft.CognitiveServices.Speech.Audio
{
    public class AudioStreamFormat
    {
        public uint SamplesPerSecond { get; private init; }
        public byte BitsPerSample { get; private init; }
        public byte Channels { get; private init; }

        public static AudioStreamFormat GetWaveFormatPCM(uint samplesPerSecond, byte bitsPerSample, byte channels)
            => new AudioStreamFormat { SamplesPerSecond = samplesPerSecond, BitsPerSample = bitsPerSample, Channels = channels };
    }

    public class AudioInputStream
    {
        public static PushAudioInputStream CreatePushStream(AudioStreamFormat format) => new PushAudioInputStream();
    }

    public class PushAudioInputStream : AudioInputStream
    {
        public bool IsClosed { get; private set; }

        /// <summary>
        /// Written bytes are discarded in this stub, unlike the Speech SDK, where they feed the
        /// recognizer reading this stream.
        /// </summary>
        public void Write(byte[] dataBuffer) { }

        public void Close() => IsClosed = true;
    }

    public class AudioConfig : IDisposable
    {
        public AudioInputStream? Stream { get; private init; }

        public static AudioConfig FromDefaultMicrophoneInput() => new AudioConfig();

        public static AudioConfig FromStreamInput(AudioInputStream audioStream) => new AudioConfig { Stream = audioStream };

        public void Dispose() { }
    }
}
