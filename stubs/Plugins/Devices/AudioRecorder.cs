// Stand-in for the Plugin.AudioRecorder plug-in: the phone's microphone "hears" the WAVE file
// StandIn.Phone.MicFile; a recording is a copy of it, and with StopRecordingOnSilence it ends by
// itself when the file does.
using System;
using System.IO;
using System.Threading.Tasks;
using StandIn;

namespace Plugin.AudioRecorder
{
    public class AudioRecorderService
    {
        private TaskCompletionSource<string> recording;
        private string filePath;

        public bool StopRecordingOnSilence { get; set; }
        public bool StopRecordingAfterTimeout { get; set; }
        public int PreferredSampleRate { get; set; }
        public bool IsRecording => recording != null;

        public event EventHandler<string> AudioInputReceived;

        public Task<Task<string>> StartRecording()
        {
            recording = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            filePath = null;
            Phone.Show("[micrófono] grabando " + (Phone.MicFile ?? "silencio"));
            if (Phone.MicFile != null && File.Exists(Phone.MicFile))
            {
                filePath = Path.Combine(Path.GetTempPath(), "ARS_recording_" + Guid.NewGuid().ToString("N") + ".wav");
                File.Copy(Phone.MicFile, filePath);
            }
            var done = recording.Task;
            if (StopRecordingOnSilence)
            {
                // With StopRecordingOnSilence the recording ends at once, on another thread, with
                // the copied file, whereas the plug-in listens for silence in live audio;
                // StopRecordingAfterTimeout and PreferredSampleRate have no effect here.
                Task.Run(() => StopRecording(true));
            }
            return Task.FromResult(done);
        }

        public Task StopRecording(bool continueProcessing = true)
        {
            var current = recording;
            recording = null;
            if (current != null)
            {
                current.TrySetResult(filePath);
                if (continueProcessing)
                {
                    AudioInputReceived?.Invoke(this, filePath);
                }
            }
            return Task.CompletedTask;
        }

        public string GetAudioFilePath()
        {
            return filePath;
        }
    }
}
