/*
 * Builds the Android media objects an audio player needs: an audio focus request, lock-screen
 * metadata, a media session and an HTTP-backed ExoPlayer media source. Each method returns a new
 * object on every call. The methods that need a context use the application context rather than an
 * activity.
 */
using System.Linq;
using Android.Graphics;
using Android.Media;
using Android.Support.V4.Media;
using Android.Support.V4.Media.Session;
using Com.Google.Android.Exoplayer2;
using Com.Google.Android.Exoplayer2.Ext.Mediasession;
using Com.Google.Android.Exoplayer2.Source;
using Com.Google.Android.Exoplayer2.Upstream;
using Com.Google.Android.Exoplayer2.Util;
using Xamarin.Essentials;
using Uri = System.Uri;

namespace PriviTia.Droid.Controls {

    static class MediaFactory {

        private const int DisplayIconResourceId = Resource.Drawable.privitia_logo;
        private const int ArtResourceId = Resource.Drawable.album_art;

        /// <summary>
        /// Computed once, when the class is first used, from the app context and the given app
        /// name.
        /// </summary>
        private static readonly string UserAgent =
            Util.GetUserAgent(Platform.AppContext, "PriviTia.com Android");

        public static AudioFocusRequestClass CreateAudioFocus(AudioManager.IOnAudioFocusChangeListener listener) {
            AudioAttributes attributes = new AudioAttributes.Builder()
                .SetUsage(AudioUsageKind.Media)
                .SetContentType(AudioContentType.Music)
                .SetLegacyStreamType(Stream.Music)
                .Build();
            // Requests lasting focus; accepting delayed gain means a request may be granted later,
            // with the listener told when that happens.
            return new AudioFocusRequestClass.Builder(AudioFocus.Gain)
                .SetAudioAttributes(attributes)
                .SetAcceptsDelayedFocusGain(true)
                .SetOnAudioFocusChangeListener(listener)
                .Build();
        }

        public static MediaMetadataCompat CreateMetadata(string title) {
            var context = Platform.AppContext;
            // Decodes the bitmaps on every call; the same album art image serves as both album art
            // and art, and the artist line shows the application title.
            return new MediaMetadataCompat.Builder()
                .PutBitmap(MediaMetadataCompat.MetadataKeyDisplayIcon, BitmapFactory.DecodeResource(context.Resources, DisplayIconResourceId))
                .PutBitmap(MediaMetadataCompat.MetadataKeyAlbumArt, BitmapFactory.DecodeResource(context.Resources, ArtResourceId))
                .PutBitmap(MediaMetadataCompat.MetadataKeyArt, BitmapFactory.DecodeResource(context.Resources, ArtResourceId))
                .PutText(MediaMetadataCompat.MetadataKeyArtist, PriviTia.Properties.Resources.ApplicationTitle)
                .PutText(MediaMetadataCompat.MetadataKeyTitle, title)
                .PutText(MediaMetadataCompat.MetadataKeyDisplayTitle, title)
                .Build();
        }

        public static MediaSessionCompat CreateMediaSession(MediaSessionCompat.Callback callback, IPlayer player, long playbackStateActions) {
            MediaSessionCompat session = new MediaSessionCompat(Platform.AppContext, Platform.AppContext.PackageName);
            // Volume keys act on the local music stream while this session is active.
            session.SetPlaybackToLocal((int)Stream.Music);
            if (callback != null)
                session.SetCallback(callback);
            if (player != null) {
                // The connector lets the player drive the session's playback state and transport
                // controls.
                var sessionConnector = new MediaSessionConnector(session);
                sessionConnector.SetPlayer(player);
            }
            // A bitmask of PlaybackStateCompat actions; zero or a negative value leaves no initial
            // playback state set.
            if (playbackStateActions > 0) {
                var playbackState = new PlaybackStateCompat.Builder()
                    .SetActions(playbackStateActions)
                    .Build();
                session.SetPlaybackState(playbackState);
            }
            return session;
        }

        public static IMediaSource CreateMediaSource(Uri uri, params string[] extraHeaders) {
            if (uri == null)
                return null;
            // The fixed headers are set first, so extra headers with the same name replace them.
            DefaultHttpDataSourceFactory factory = new DefaultHttpDataSourceFactory(UserAgent);
            factory.DefaultRequestProperties.Set("Connection", "keep-alive");
            factory.DefaultRequestProperties.Set("Upgrade-Insecure-Requests", "1");
            factory.DefaultRequestProperties.Set("Cache-Control", "max-age=0");
            factory.AddExtraHeaders(extraHeaders);

            // A progressive source plays the URI as a single stream or file, not as an adaptive
            // manifest.
            return new ProgressiveMediaSource.Factory(factory).CreateMediaSource(Android.Net.Uri.Parse(uri.ToString()));
        }

        private static void AddExtraHeaders(this DefaultHttpDataSourceFactory factory, string[] extraHeaders) {
            if (extraHeaders == null)
                return;
            // Each non-null entry is split at its first colon and both parts are trimmed, so
            // "Authorization: Basic a:b" gives the name Authorization and the value "Basic a:b";
            // an entry without a colon gets a null value.
            var headers = extraHeaders?.Where(i => i != null).Select(s => s.Split(new char[] { ':' }, 2)?.Select(c => c?.Trim()));
            if (headers == null)
                return;
            foreach (var header in headers)
                factory.DefaultRequestProperties.Set(header.ElementAtOrDefault(0), header.ElementAtOrDefault(1));
        }

    }

}
