using System.IO;
using NAudio.Wave;

namespace WpfAppTest.Common
{
    /// <summary>
    /// 麦克风录音：把麦克风的声音写进 wav 文件，可暂停/继续
    /// </summary>
    public class MicrophoneRecorder
    {
        private readonly string filePath;
        private readonly WaveInEvent waveIn;
        private WaveFileWriter? writer;
        private bool isPaused;

        public MicrophoneRecorder(string filePath, int sampleRate, int channels)
        {
            this.filePath = filePath;
            waveIn = new WaveInEvent { WaveFormat = new WaveFormat(sampleRate, 16, channels) };
            waveIn.DataAvailable += (s, e) =>
            {
                if (!isPaused)
                {
                    writer?.Write(e.Buffer, 0, e.BytesRecorded);
                }
            };
            waveIn.RecordingStopped += (s, e) =>
            {
                writer?.Dispose();
                writer = null;
            };
        }

        public void Start()
        {
            string? dir = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            writer = new WaveFileWriter(filePath, waveIn.WaveFormat);
            isPaused = false;
            waveIn.StartRecording();
        }

        public void Pause() => isPaused = true;

        public void Resume() => isPaused = false;

        public void Stop() => waveIn.StopRecording();
    }
}
