/*
 * Records an audio capture source into a WAV file, by default a loopback capture of what the
 * system plays. The capture's DataAvailable handler appends each buffer unless paused, and its
 * RecordingStopped handler closes the file and reports any failure. Callers run Start, then any
 * mix of Pause and Resume, then Stop; before Start the writer is null, so incoming data is
 * ignored.
 */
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
        private readonly IWaveIn capture;
        private WaveFileWriter? writer;
        /// <summary>
        /// Chunks that arrive while this is true are dropped, so the file skips the paused span
        /// instead of holding silence.
        /// </summary>
        private bool isPaused;

        /// <summary>
        /// Raised from RecordingStopped when the capture ends with an exception; the file is
        /// already closed by then.
        /// </summary>
        public event EventHandler<Exception>? RecordingError;

        public AudioRecorder(string filePath) : this(filePath, new WasapiLoopbackCapture())
        {
        }

        /// <summary>
        /// 录任意采集源（麦克风录音 MicrophoneRecorder 也用它）
        /// </summary>
        protected internal AudioRecorder(string filePath, IWaveIn capture)
        {
            this.filePath = filePath;
            this.capture = capture;
            capture.DataAvailable += (s, e) =>
            {
                if (!isPaused)
                {
                    writer?.Write(e.Buffer, 0, e.BytesRecorded);
                }
            };
            capture.RecordingStopped += (s, e) =>
            {
                // Disposing the writer completes the WAV file, and clearing the field turns any
                // late data callback into a no-op.
                writer?.Dispose();
                writer = null;
                if (e.Exception != null)
                {
                    RecordingError?.Invoke(this, e.Exception);
                }
            };
        }

        public void Start()
        {
            string? dir = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // The file takes the capture's own format, so raw buffers can be written unchanged; an
            // existing file at the path is replaced.
            writer = new WaveFileWriter(filePath, capture.WaveFormat);
            isPaused = false;
            capture.StartRecording();
        }

        public void Pause() => isPaused = true;

        public void Resume() => isPaused = false;

        /// <summary>
        /// The file is finished only when the RecordingStopped handler runs, not when this call
        /// returns.
        /// </summary>
        public void Stop() => capture.StopRecording();
    }
}
