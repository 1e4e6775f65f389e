// Stand-in for Android.Media: the AudioManager keeps who holds audio focus (a test or the device
// takes it away with SimulateFocusChange), and MediaPlayer reads a WAV file over HTTP for its
// length and then plays silently, its position moving with the clock while started.
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Android.OS;
using Java.Net;

namespace Android.Media
{
    public enum AudioFocus
    {
        Gain = 1, GainTransient = 2, GainTransientMayDuck = 3, GainTransientExclusive = 4,
        Loss = -1, LossTransient = -2, LossTransientCanDuck = -3,
    }

    public enum AudioFocusRequest { Failed = 0, Granted = 1 }

    public enum Stream { Music = 3 }

    public enum SoundEffect { Click = 0 }

    public enum AudioUsageKind { Media = 1 }

    public enum AudioContentType { Music = 2 }

    public class AudioManager : Java.Lang.Object
    {
        public interface IOnAudioFocusChangeListener
        {
            void OnAudioFocusChange(AudioFocus focusChange);
        }

        internal static readonly AudioManager Instance = new AudioManager();

        readonly object gate = new object();
        IOnAudioFocusChangeListener holder, lastRequester;

        /// <summary>Granted at once; the listener that held focus before loses it.</summary>
        public AudioFocusRequest RequestAudioFocus(IOnAudioFocusChangeListener listener, Stream streamType, AudioFocus durationHint)
        {
            IOnAudioFocusChangeListener loser;
            lock (gate)
            {
                // The duration hint is ignored: the former holder always hears Loss, whereas
                // Android sends LossTransient when the new request is only transient.
                loser = holder == listener ? null : holder;
                holder = lastRequester = listener;
            }
            if (loser != null)
                Looper.MainLooper.Post(() => loser.OnAudioFocusChange(AudioFocus.Loss));
            // Always Granted here, while Android can answer Failed, for example while a phone call
            // holds focus.
            return AudioFocusRequest.Granted;
        }

        public AudioFocusRequest RequestAudioFocus(AudioFocusRequestClass focusRequest) =>
            RequestAudioFocus(focusRequest.Listener, Stream.Music, focusRequest.FocusGain);

        public AudioFocusRequest AbandonAudioFocus(IOnAudioFocusChangeListener listener)
        {
            lock (gate)
                if (holder == listener)
                    holder = null;
            return AudioFocusRequest.Granted;
        }

        public AudioFocusRequest AbandonAudioFocusRequest(AudioFocusRequestClass focusRequest) => AbandonAudioFocus(focusRequest.Listener);

        /// <summary>
        /// A fixed volume of 8 whatever the device is set to, where Android reports the stream's
        /// current volume.
        /// </summary>
        public int GetStreamVolume(Stream streamType) => 8;

        /// <summary>Silent.</summary>
        public void PlaySoundEffect(SoundEffect effectType) { }

        /// <summary>
        /// Another app takes focus (a loss) or gives it back (a gain): the listener that last
        /// requested focus hears it on the main looper, even if it has abandoned focus since.
        /// </summary>
        public static void SimulateFocusChange(AudioFocus focusChange)
        {
            IOnAudioFocusChangeListener listener;
            lock (Instance.gate)
            {
                listener = Instance.lastRequester;
                Instance.holder = focusChange > 0 ? listener : null;
            }
            if (listener != null)
                Looper.MainLooper.Post(() => listener.OnAudioFocusChange(focusChange));
        }
    }

    public class AudioAttributes : Java.Lang.Object
    {
        public class Builder
        {
            /// <summary>
            /// The builder keeps none of its settings, so every built AudioAttributes is the same,
            /// unlike Android's.
            /// </summary>
            public Builder SetUsage(AudioUsageKind usage) => this;
            public Builder SetContentType(AudioContentType contentType) => this;
            public Builder SetLegacyStreamType(Stream streamType) => this;
            public AudioAttributes Build() => new AudioAttributes();
        }
    }

    public class AudioFocusRequestClass : Java.Lang.Object
    {
        internal AudioFocus FocusGain { get; private set; }
        internal AudioManager.IOnAudioFocusChangeListener Listener { get; private set; }

        public class Builder
        {
            readonly AudioFocusRequestClass request = new AudioFocusRequestClass();

            public Builder(AudioFocus focusGain) => request.FocusGain = focusGain;

            public Builder SetAudioAttributes(AudioAttributes attributes) => this;
            public Builder SetAcceptsDelayedFocusGain(bool acceptsDelayedFocusGain) => this;

            public Builder SetOnAudioFocusChangeListener(AudioManager.IOnAudioFocusChangeListener listener)
            {
                request.Listener = listener;
                return this;
            }

            public AudioFocusRequestClass Build() => request;
        }
    }

    public class MediaPlayer : Java.Lang.Object
    {
        readonly object gate = new object();
        // Runs while started: the position is the last one kept plus the time since.
        readonly Stopwatch clock = new Stopwatch();
        HttpResponseMessage source;
        bool prepared;
        int duration, position;

        public event EventHandler Prepared;

        public int Duration { get { lock (gate) return duration; } }

        public int CurrentPosition { get { lock (gate) return Position(); } }

        public bool IsPlaying { get { lock (gate) return clock.IsRunning && Position() < duration; } }

        int Position() => (int)Math.Min(duration, position + clock.ElapsedMilliseconds);

        public async Task SetDataSourceAsync(string path)
        {
            var response = await Http.Client.GetAsync(path, HttpCompletionOption.ResponseHeadersRead);
            response.EnsureSuccessStatusCode();
            lock (gate)
            {
                source?.Dispose();
                source = response;
            }
        }

        /// <summary>Reads the WAV header for the length, then raises Prepared.</summary>
        public void Prepare()
        {
            HttpResponseMessage response;
            lock (gate)
            {
                response = source ?? throw new Java.Lang.Exception("Prepare called without a data source");
                source = null;
            }

            int length;
            using (response)
            using (var stream = response.Content.ReadAsStream())
                length = ReadWavLength(stream);

            lock (gate)
            {
                duration = length;
                position = 0;
                clock.Reset();
                prepared = true;
            }
            Prepared?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>RIFF/WAVE: the byte rate is in the "fmt " chunk (offset 28), the length in the "data" chunk's size.</summary>
        static int ReadWavLength(System.IO.Stream stream)
        {
            var header = new byte[12];
            stream.ReadExactly(header);
            // Only WAV is read, and only for its length; Android's MediaPlayer decodes many
            // formats and plays their sound.
            if (Encoding.ASCII.GetString(header, 0, 4) != "RIFF" || Encoding.ASCII.GetString(header, 8, 4) != "WAVE")
                throw new Java.Lang.Exception("Prepare failed: not a WAV file");

            long byteRate = 0;
            var chunk = new byte[8];
            while (true)
            {
                stream.ReadExactly(chunk);
                var id = Encoding.ASCII.GetString(chunk, 0, 4);
                var size = BitConverter.ToInt32(chunk, 4);
                if (id == "data")
                    return byteRate > 0 ? (int)(size * 1000L / byteRate) : 0;
                var body = new byte[size + (size & 1)];
                stream.ReadExactly(body);
                if (id == "fmt ")
                    byteRate = BitConverter.ToInt32(body, 8);
            }
        }

        public void Start()
        {
            // Start before Prepare is silently ignored here, while Android treats it as an error
            // of the player's state.
            lock (gate)
                if (prepared)
                    clock.Start();
        }

        public void Pause()
        {
            lock (gate)
            {
                position = Position();
                clock.Reset();
            }
        }

        public void SeekTo(int msec)
        {
            lock (gate)
            {
                position = Math.Clamp(msec, 0, duration);
                if (clock.IsRunning)
                    clock.Restart();
                else
                    clock.Reset();
            }
        }

        public void Reset()
        {
            lock (gate)
            {
                source?.Dispose();
                source = null;
                prepared = false;
                duration = position = 0;
                clock.Reset();
            }
        }

        /// <summary>Silent output: nothing to turn up or down.</summary>
        public void SetVolume(float leftVolume, float rightVolume) { }
    }
}
