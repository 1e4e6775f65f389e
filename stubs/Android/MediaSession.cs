// Stand-in for the support library's media session (Android.Support.V4.Media, .Session) and
// AndroidX's media notification style: they only carry what the app hands them; the stand-in
// phone has no lock screen or media controls to show it on.
using Android.Content;
using Android.Graphics;

namespace Android.Support.V4.Media
{
    public class MediaMetadataCompat : Java.Lang.Object
    {
        public const string MetadataKeyTitle = "title";
        public const string MetadataKeyArtist = "artist";
        public const string MetadataKeyArt = "art";
        public const string MetadataKeyAlbumArt = "album_art";
        public const string MetadataKeyDisplayTitle = "display_title";
        public const string MetadataKeyDisplayIcon = "display_icon";

        public class Builder
        {
            public Builder PutBitmap(string key, Bitmap value) => this;

            public Builder PutText(string key, string value) => this;

            public MediaMetadataCompat Build() => new MediaMetadataCompat();
        }
    }
}

namespace Android.Support.V4.Media.Session
{
    public class MediaSessionCompat : Java.Lang.Object
    {
        public MediaSessionCompat(Context context, string tag) { }

        public bool Active { get; set; }

        public Token SessionToken { get; } = new Token();

        public void SetPlaybackToLocal(int stream) { }

        /// <summary>
        /// The callback, playback state and metadata are dropped, so no transport control ever
        /// calls back into the app and nothing set here can be read back, unlike the real session.
        /// </summary>
        public void SetCallback(Callback callback) { }

        public void SetPlaybackState(PlaybackStateCompat state) { }

        public void SetMetadata(MediaMetadataCompat metadata) { }

        public void Release() => Active = false;

        public abstract class Callback : Java.Lang.Object { }

        public sealed class Token : Java.Lang.Object { }
    }

    public class PlaybackStateCompat : Java.Lang.Object
    {
        public class Builder
        {
            public Builder SetActions(long actions) => this;

            public PlaybackStateCompat Build() => new PlaybackStateCompat();
        }
    }
}

namespace AndroidX.Media.App
{
    public static class NotificationCompat
    {
        public class MediaStyle : AndroidX.Core.App.NotificationCompat.Style
        {
            public MediaStyle SetShowActionsInCompactView(params int[] actions) => this;

            public MediaStyle SetMediaSession(Android.Support.V4.Media.Session.MediaSessionCompat.Token token) => this;
        }
    }
}
