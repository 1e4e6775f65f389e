// Stand-in for ExoPlayer (Com.Google.Android.Exoplayer2) and Android.Net.Uri: a prepared source is
// opened over HTTP with its factory's request properties; the listeners hear buffering, then
// ready (or the error and idle) on the main looper; the body is read and dropped, the audio output
// being silent, until Stop or Release.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Com.Google.Android.Exoplayer2.Source;
using Com.Google.Android.Exoplayer2.Trackselection;
using Java.Net;

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text) => this.text = text;

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => text;
    }
}

namespace Com.Google.Android.Exoplayer2
{
    public interface IPlayer
    {
        const int StateIdle = 1;
        const int StateBuffering = 2;
        const int StateReady = 3;
        const int StateEnded = 4;
    }

    public interface IPlayerEventListener
    {
        void OnPlayerStateChanged(bool playWhenReady, int playbackState);
        void OnPlayerError(ExoPlaybackException error);
    }

    public class ExoPlaybackException : Java.Lang.Exception
    {
        public ExoPlaybackException(string message) : base(message) { }
    }

    public class PlaybackParameters : Java.Lang.Object { }

    public class Timeline : Java.Lang.Object { }

    public class SimpleExoPlayer : Java.Lang.Object, IPlayer
    {
        readonly object gate = new object();
        readonly List<IPlayerEventListener> listeners = new List<IPlayerEventListener>();
        CancellationTokenSource loading;
        bool playWhenReady;
        int state = IPlayer.StateIdle;

        SimpleExoPlayer() { }

        public class Builder
        {
            public Builder(Context context) { }

            public SimpleExoPlayer Build() => new SimpleExoPlayer();
        }

        /// <summary>
        /// Only stored here and, with no audio output, changes nothing, unlike ExoPlayer, which
        /// scales its output by it.
        /// </summary>
        public float Volume { get; set; } = 1f;

        public bool PlayWhenReady
        {
            get { lock (gate) return playWhenReady; }
            set
            {
                lock (gate)
                {
                    if (playWhenReady == value)
                        return;
                    playWhenReady = value;
                    Report(state);
                }
            }
        }

        public void AddListener(IPlayerEventListener listener)
        {
            lock (gate)
                listeners.Add(listener);
        }

        public void RemoveListener(IPlayerEventListener listener)
        {
            lock (gate)
                listeners.Remove(listener);
        }

        /// <summary>
        /// Both reset flags are ignored here, and any source that is not a ProgressiveMediaSource
        /// throws InvalidCastException; ExoPlayer accepts any media source.
        /// </summary>
        public void Prepare(IMediaSource mediaSource, bool resetPosition, bool resetState)
        {
            var source = (ProgressiveMediaSource)mediaSource;
            CancellationTokenSource cancel;
            lock (gate)
            {
                loading?.Cancel();
                loading = cancel = new CancellationTokenSource();
                Report(IPlayer.StateBuffering);
            }
            _ = LoadAsync(source, cancel.Token);
        }

        public void Stop()
        {
            lock (gate)
            {
                loading?.Cancel();
                loading = null;
                if (state != IPlayer.StateIdle)
                    Report(IPlayer.StateIdle);
            }
        }

        public void Release()
        {
            lock (gate)
            {
                loading?.Cancel();
                loading = null;
                listeners.Clear();
            }
        }

        async Task LoadAsync(ProgressiveMediaSource source, CancellationToken token)
        {
            try
            {
                using var request = Http.Request(source.Uri.ToString(), source.DataSourceFactory.RequestHeaders());
                using var response = await Http.Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token);
                if (!response.IsSuccessStatusCode)
                {
                    Fail(token, "com.google.android.exoplayer2.upstream.HttpDataSource$InvalidResponseCodeException: Response code: " + (int)response.StatusCode);
                    return;
                }

                // Handed to the main looper as the playback thread does, so a Play running there sets PlayWhenReady first.
                Looper.MainLooper.Post(() =>
                {
                    lock (gate)
                        if (!token.IsCancellationRequested)
                            Report(IPlayer.StateReady);
                });

                using var body = await response.Content.ReadAsStreamAsync(token);
                var buffer = new byte[4096];
                while (await body.ReadAsync(buffer, token) > 0)
                {
                }

                lock (gate)
                    if (!token.IsCancellationRequested)
                        Report(IPlayer.StateEnded);
            }
            catch (Exception) when (token.IsCancellationRequested)
            {
            }
            catch (Exception e)
            {
                Fail(token, "com.google.android.exoplayer2.upstream.HttpDataSource$HttpDataSourceException: " + e.Message);
            }
        }

        /// <summary>The error first, then the state (idle) as it is once the listeners have heard it.</summary>
        void Fail(CancellationToken token, string message)
        {
            lock (gate)
            {
                if (token.IsCancellationRequested)
                    return;
                loading = null;
                state = IPlayer.StateIdle;
                var error = new ExoPlaybackException(message);
                Looper.MainLooper.Post(() =>
                {
                    Deliver(listener => listener.OnPlayerError(error));
                    Deliver(listener => listener.OnPlayerStateChanged(PlayWhenReady, IPlayer.StateIdle));
                });
            }
        }

        /// <summary>Called under the lock, so the listeners hear the changes in order.</summary>
        void Report(int newState)
        {
            state = newState;
            var ready = playWhenReady;
            Looper.MainLooper.Post(() => Deliver(listener => listener.OnPlayerStateChanged(ready, newState)));
        }

        /// <summary>On the main looper, to the listeners still added (none once released).</summary>
        void Deliver(Action<IPlayerEventListener> callback)
        {
            IPlayerEventListener[] targets;
            lock (gate)
                targets = listeners.ToArray();
            foreach (var listener in targets)
                callback(listener);
        }
    }
}

namespace Com.Google.Android.Exoplayer2.Source
{
    public interface IMediaSource { }

    public class TrackGroupArray : Java.Lang.Object { }

    public sealed class ProgressiveMediaSource : Java.Lang.Object, IMediaSource
    {
        ProgressiveMediaSource(Upstream.DefaultHttpDataSourceFactory factory, global::Android.Net.Uri uri)
        {
            DataSourceFactory = factory;
            Uri = uri;
        }

        internal Upstream.DefaultHttpDataSourceFactory DataSourceFactory { get; }
        internal global::Android.Net.Uri Uri { get; }

        public sealed class Factory
        {
            readonly Upstream.DefaultHttpDataSourceFactory dataSourceFactory;

            public Factory(Upstream.DefaultHttpDataSourceFactory dataSourceFactory) => this.dataSourceFactory = dataSourceFactory;

            public ProgressiveMediaSource CreateMediaSource(global::Android.Net.Uri uri) => new ProgressiveMediaSource(dataSourceFactory, uri);
        }
    }
}

namespace Com.Google.Android.Exoplayer2.Trackselection
{
    public class TrackSelectionArray : Java.Lang.Object { }
}

namespace Com.Google.Android.Exoplayer2.Upstream
{
    public sealed class HttpDataSourceRequestProperties : Java.Lang.Object
    {
        readonly Dictionary<string, string> properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public void Set(string name, string value)
        {
            lock (properties)
                properties[name] = value;
        }

        internal KeyValuePair<string, string>[] Snapshot()
        {
            lock (properties)
                return properties.ToArray();
        }
    }

    public sealed class DefaultHttpDataSourceFactory : Java.Lang.Object
    {
        readonly string userAgent;

        public DefaultHttpDataSourceFactory(string userAgent) => this.userAgent = userAgent;

        public HttpDataSourceRequestProperties DefaultRequestProperties { get; } = new HttpDataSourceRequestProperties();

        internal IEnumerable<KeyValuePair<string, string>> RequestHeaders() =>
            DefaultRequestProperties.Snapshot().Prepend(new KeyValuePair<string, string>("User-Agent", userAgent));
    }
}

namespace Com.Google.Android.Exoplayer2.Util
{
    public static class Util
    {
        /// <summary>
        /// The application version and Android release are fixed here, whereas ExoPlayer reads the
        /// package's version name and the device's release.
        /// </summary>
        public static string GetUserAgent(Context context, string applicationName) =>
            applicationName + "/1.0 (Linux;Android 10) ExoPlayerLib/2.11.8";
    }
}

namespace Com.Google.Android.Exoplayer2.Ext.Mediasession
{
    /// <summary>Would drive the session from the player; the stand-in session shows nothing.</summary>
    public class MediaSessionConnector : Java.Lang.Object
    {
        public MediaSessionConnector(global::Android.Support.V4.Media.Session.MediaSessionCompat mediaSession) { }

        public void SetPlayer(IPlayer player) { }
    }
}
