/*
 * Two singletons share one capture factory that yields 16 kHz, 16-bit mono audio from the
 * microphone or from system playback. WavRecordManager hands the capture to an AudioRecorder that
 * writes to a file, and reports elapsed time every second. AudioRecordManager passes each captured
 * chunk to OnDataAvailable. Each StopRecording releases what its StartRecording created, and
 * ClearEventHandlers drops every subscriber.
 */
using NAudio.Wave;
using WpfAppTest.Common;

namespace QualaRio.Model
{
    /// <summary>
    /// 同传时把麦克风或扬声器的声音录成 wav，每秒报一次已录时长
    /// </summary>
    public class WavRecordManager
    {
        private static readonly Lazy<WavRecordManager> _instance = new(() => new WavRecordManager());
        public static WavRecordManager Instance => _instance.Value;

        public event Action<TimeSpan>? OnTimeUpdated;

        private AudioRecorder? recorder;
        private Timer? timer;

        public void StartRecording(string path, bool isMic)
        {
            recorder = new AudioRecorder(path, AudioRecordManager.CreateCapture(isMic));
            DateTime start = DateTime.Now;
            // The timer first fires one second after start, so subscribers see about 00:00:01,
            // then 00:00:02, and so on. Events are raised on a thread-pool thread.
            timer = new Timer(_ => OnTimeUpdated?.Invoke(DateTime.Now - start), null, 1000, 1000);
            recorder.Start();
        }

        public void StopRecording(bool isMic)
        {
            timer?.Dispose();
            timer = null;
            recorder?.Stop();
            recorder = null;
        }

        public void ClearEventHandlers()
        {
            OnTimeUpdated = null;
        }
    }

    /// <summary>
    /// 采集麦克风或扬声器的声音（16k 16bit 单声道），逐块交给识别
    /// </summary>
    public class AudioRecordManager
    {
        private static readonly Lazy<AudioRecordManager> _instance = new(() => new AudioRecordManager());
        public static AudioRecordManager Instance => _instance.Value;

        public event Action<byte[]>? OnDataAvailable;

        private IWaveIn? capture;

        public static IWaveIn CreateCapture(bool isMic)
        {
            var format = new WaveFormat(16000, 16, 1);
            // Microphone input uses WaveInEvent; otherwise a loopback capture records what the
            // system plays.
            return isMic ? new WaveInEvent { WaveFormat = format } : new WasapiLoopbackCapture { WaveFormat = format };
        }

        public void StartRecording(bool isMic)
        {
            capture = CreateCapture(isMic);
            // Only the first BytesRecorded bytes are new audio, so each chunk is copied out at
            // that length.
            capture.DataAvailable += (s, a) => OnDataAvailable?.Invoke(a.Buffer.Take(a.BytesRecorded).ToArray());
            capture.StartRecording();
        }

        public void StopRecording(bool isMic)
        {
            capture?.StopRecording();
            // Disposing after the stop releases the device, and clearing the field lets a later
            // StartRecording create a new capture.
            capture?.Dispose();
            capture = null;
        }

        public void ClearEventHandlers()
        {
            OnDataAvailable = null;
        }
    }
}
