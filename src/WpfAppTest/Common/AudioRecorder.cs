using System.IO;
using NAudio.Wave;

namespace WpfAppTest.Common
{
    /// <summary>
    /// 系统声音（扬声器）内录：把系统播放的声音写进 wav 文件，可暂停/继续
    /// </summary>
    public class AudioRecorder
    {
        private readonly string filePath;
        private readonly WasapiLoopbackCapture capture = new WasapiLoopbackCapture();
        private WaveFileWriter? writer;
        private bool isPaused;

        public AudioRecorder(string filePath)
        {
            this.filePath = filePath;
            capture.DataAvailable += (s, e) =>
            {
                if (!isPaused)
                {
                    writer?.Write(e.Buffer, 0, e.BytesRecorded);
                }
            };
            capture.RecordingStopped += (s, e) =>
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
            writer = new WaveFileWriter(filePath, capture.WaveFormat);
            isPaused = false;
            capture.StartRecording();
        }

        public void Pause() => isPaused = true;

        public void Resume() => isPaused = false;

        public void Stop() => capture.StopRecording();
    }
}
