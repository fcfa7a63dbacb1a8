/*
 * Records the microphone to WAV through AudioRecorder as 16-bit PCM at the given rate and channel
 * count; for example, 16000 Hz mono writes 32000 bytes per second.
 */
using NAudio.Wave;

namespace WpfAppTest.Common
{
    /// <summary>
    /// 麦克风录音：把麦克风的声音写进 wav 文件，可暂停/继续
    /// </summary>
    public class MicrophoneRecorder : AudioRecorder
    {
        public MicrophoneRecorder(string filePath, int sampleRate, int channels)
            : base(filePath, new WaveInEvent { WaveFormat = new WaveFormat(sampleRate, 16, channels) })
        {
        }
    }
}
