/*
 * Plays a live stream through ExoPlayer and mirrors its state to a media-style notification.
 * Construction builds the player and binds the notification service at once. OnServiceConnected
 * then creates the media session and starts the service, after which each state change is pushed
 * to it together with the session token. Play and Stop both key off PlayWhenReady, and audio focus
 * is requested on play and abandoned on stop through the base class. SetSource swaps the media
 * source, and also the whole ExoPlayer when request headers are given, and resumes playback if it
 * was running.
 */
using System;

using Android.OS;
using Android.Content;
using Android.Content.PM;
using Android.Support.V4.Media.Session;

using Xamarin.Essentials;

using ExoPlayer = Com.Google.Android.Exoplayer2.SimpleExoPlayer;

using PriviTia.Droid.Services;

namespace PriviTia.Droid.Controls
{
    public class LiveStreamPlayer : AudioFocusPlayerListener, IServiceConnection, IPlayerBroadcastReceiverListener
    {
        /// <summary>
        /// RadioPlayer uses the same id when unbinding, so both refer to this notification.
        /// </summary>
        const int notificationId = 201;
        const long LiveStreamActions = 5;

        private readonly Context context = Platform.AppContext;

        private ExoPlayer player;

        private Intent? notificationIntent;
        private MediaSessionCompat? mediaSession;
        private Messenger? messenger;
        private BroadcastReceiver? broadcastReceiver;

        private Com.Google.Android.Exoplayer2.Source.IMediaSource? source;
        private PlayerStates state;
        private string? currentTitle;
        private bool serviceConnected;
        /// <summary>
        /// Set only when SetSource rebuilds the player for headers, and cleared on the first 401,
        /// so access denial is retried once.
        /// </summary>
        private bool retryOnAcessDenied;

        /// <summary>
        /// Reports the intent to play rather than actual output; it is already true while the
        /// stream buffers.
        /// </summary>
        public bool IsPlaying => player.PlayWhenReady;

        public event Action<PlayerStates> StateChanged;

        public LiveStreamPlayer()
        {
            player = new ExoPlayer.Builder(context).Build();
            player.AddListener(this);

            InitializeNotifications();
        }

        #region Internal Methods

        /// <summary>
        /// Each state is stored for later notification updates and raised to subscribers. It is
        /// forwarded to the service only once the service is connected and a session exists.
        /// </summary>
        protected virtual void OnStateChanged(PlayerStates state)
        {
            this.state = state;

            StateChanged?.Invoke(state);

            if (serviceConnected && mediaSession is not null)
            {
                NotificationMessager.SetSessionToken(messenger, notificationId, state, currentTitle, mediaSession.SessionToken);
            }
        }

        #endregion

        #region Overrides 

        public override void OnPlayerStateChanged(bool playWhenReady, int playbackState)
        {
            // Buffering takes precedence over playWhenReady; every other playback state maps to
            // Playing or Stopped by playWhenReady alone.
            if (playbackState == Com.Google.Android.Exoplayer2.IPlayer.StateBuffering)
            {
                OnStateChanged(PlayerStates.Loading);
            }
            else if (playWhenReady)
            {
                OnStateChanged(PlayerStates.Playing);
            }
            else
            {
                OnStateChanged(PlayerStates.Stopped);
            }

            base.OnPlayerStateChanged(playWhenReady, playbackState);
        }

        #endregion

        #region Service Connection

        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            // Ignores a second connection, and ignores any connection after OnServiceDisconnected
            // cleared the intent, until InitializeNotifications binds again.
            if (serviceConnected || notificationIntent is null)
            {
                return;
            }

            if (mediaSession is null)
            {
                mediaSession = MediaFactory.CreateMediaSession(this, player, LiveStreamActions);
                mediaSession.Active = true;
            }

            // StartService fills messenger and broadcastReceiver through the ref parameters; the
            // token is then sent over that messenger.
            NotificationService.StartService(notificationIntent, service, this, ref messenger, ref broadcastReceiver);
            NotificationMessager.SetSessionToken(messenger, notificationId, state, currentTitle, mediaSession.SessionToken);

            serviceConnected = true;
        }

        public void OnServiceDisconnected(ComponentName name)
        {
            if (!serviceConnected)
            {
                return;
            }

            // Playback stops while the service still counts as connected, so the Stopped state can
            // still reach the notification.
            Stop();
            messenger = null;

            if (mediaSession is not null)
            {
                mediaSession.Active = false;
                mediaSession.Release();
                mediaSession = null;
            }

            // Clearing the intent makes later OnServiceConnected calls return early.
            if (notificationIntent is not null)
            {
                NotificationService.StopService(notificationIntent, ref broadcastReceiver);
                notificationIntent = null;
            }

            serviceConnected = false;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Called from the base class on a 401, and returning true suppresses the toast. Example:
        /// after SetSource with headers, the first 401 stops playback, clears the flag and posts
        /// Play one second later; a second 401 returns false.
        /// </summary>
        public override bool OnAccessDenied()
        {
            Stop();

            if (!retryOnAcessDenied)
            {
                return false;
            }

            retryOnAcessDenied = false;

            // A Handler made without a looper argument uses the calling thread's looper, so the
            // delayed Play runs on that thread.
            Handler handler = new Handler();
            handler.PostDelayed(Play, 1000);

            return true;
        }

        public void SetSource(Uri? uri, params string[] extraHeaders)
        {
            if (uri is null)
            {
                source = null;
                return;
            }

            // Example: switching stations while playing stops, swaps the source, then calls Play,
            // which prepares the new source; while stopped, only the source changes.
            bool isPlaying = player.PlayWhenReady;
            if (isPlaying) Stop();

            if (extraHeaders != null && extraHeaders.Length > 0)
            {
                // With headers the ExoPlayer is rebuilt from scratch and the listener moved to the
                // new instance; a media session is made again for it, as a session's connector
                // keeps the player it was given.
                player.RemoveListener(this);
                player.Release();
                player.Dispose();
                player = null;

                retryOnAcessDenied = true;

                player = new ExoPlayer.Builder(context).Build();
                player.AddListener(this);

                if (mediaSession is not null)
                {
                    mediaSession.Release();
                    mediaSession = MediaFactory.CreateMediaSession(this, player, LiveStreamActions);
                    mediaSession.Active = true;
                    SetCurrentTitle(currentTitle);
                }
            }

            source = MediaFactory.CreateMediaSource(uri, extraHeaders);
            if (isPlaying)
            {
                Play();
            }
        }

        public void SetCurrentTitle(string? title)
        {
            currentTitle = title;
            // The title is kept even without a service, so OnServiceConnected and later state
            // changes still send it.
            if (!serviceConnected || mediaSession is null)
            {
                return;
            }

            mediaSession.SetMetadata(MediaFactory.CreateMetadata(title));

            NotificationMessager.SetSessionToken(messenger, notificationId, state, currentTitle, mediaSession.SessionToken);
        }

        public void InitializeNotifications()
        {
            notificationIntent = NotificationService.BindService(this);
        }

        public void TerminateNotifications()
        {
            if (!NotificationService.TryUnbindService(this, notificationId))
            {
                // When TryUnbindService returns false, the disconnect cleanup runs directly so the
                // session, messenger and service state are still released.
                OnServiceDisconnected(NotificationFactory.CreateComponentName<NotificationService>());
            }
        }

        public void Play()
        {
            if (source is null || player.PlayWhenReady)
            {
                return;
            }

            // Loading is raised before preparing; ExoPlayer's own buffering callbacks follow once
            // PlayWhenReady is set.
            OnStateChanged(PlayerStates.Loading);

            Prepare();
            RequestAudioFocus();

            player.PlayWhenReady = true;
        }

        public void Stop()
        {
            if (!player.PlayWhenReady)
            {
                return;
            }

            OnStateChanged(PlayerStates.Stopped);

            player.PlayWhenReady = false;
            player.Stop();
            AbandonAudioFocus();
        }

        private void Prepare()
        {
            if (source is null)
            {
                return;
            }

            // Resets position and state, so each Play starts the live stream afresh.
            player.Prepare(source, true, true);
        }

        #endregion

        #region Audio Focus

        /// <summary>
        /// Restores the volume passed by the base class, and restarts playback only if it was
        /// playing at the last permanent loss.
        /// </summary>
        protected override void Gain(bool resumeOnFocusGain, float volume)
        {
            player.Volume = volume;
            if (resumeOnFocusGain)
            {
                Play();
            }
        }

        protected override bool Loss()
        {
            // Read before Stop clears PlayWhenReady, so the returned value reflects the state at
            // the moment of the loss.
            bool isPlaying = player.PlayWhenReady;

            Stop();

            return isPlaying;
        }

        protected override void LossTransient()
        {
            // On transient loss the volume ducks; Gain later restores the saved volume.
            player.Volume = DuckVolume;
        }

        #endregion
    }
}
