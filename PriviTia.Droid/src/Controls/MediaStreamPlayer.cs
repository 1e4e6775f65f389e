/*
 * Plays an on-demand stream with Android's MediaPlayer, reports the position once a second and
 * mirrors state to a notification without a media session. SetSourceAsync resets and prepares the
 * player; the Prepared handler then reports the initial position and marks the player Stopped,
 * ready for Play. Play and Stop start or pause the player and the progress timer together, and
 * take or release audio focus through the base class. Notifications bind only when
 * InitializeNotifications is called.
 */
using System;
using System.Timers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Android.OS;
using Android.Media;
using Android.Content;

using Timer = System.Timers.Timer;

using PriviTia.Droid.Services;

namespace PriviTia.Droid.Controls
{
    public class MediaStreamPlayer : AudioFocusPlayerListener, IServiceConnection, IPlayerBroadcastReceiverListener
    {
        const int notificationId = 202;

        private readonly MediaPlayer player;
        private readonly Timer timer;

        private Intent? notificationIntent;
        private Messenger? messenger;
        private BroadcastReceiver? broadcastReceiver;
        private PlayerStates state;
        private string? currentTitle;
        private bool serviceConnected;

        public event Action<PlayerStates> StateChanged;
        public event Action<MediaStreamProgressEventArgs> Progress;

        public MediaStreamPlayer()
        {
            player = new MediaPlayer();
            player.Prepared += OnPlayerPrepared;

            // Ticks every 1000 ms on a timer thread and stays off until Play.
            timer = new Timer(1000);
            timer.Elapsed += OnTimerElapsed;
            timer.Stop();
        }

        #region IService Connection

        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            if (serviceConnected || notificationIntent is null)
            {
                return;
            }
            
            NotificationService.StartService(notificationIntent, service, this, ref messenger, ref broadcastReceiver);
            // The token is null because this player has no media session.
            NotificationMessager.SetSessionToken(messenger, notificationId, state, currentTitle, null);

            serviceConnected = true;
        }

        public void OnServiceDisconnected(ComponentName name)
        {
            if (!serviceConnected)
            {
                return;
            }

            // Stopping while still marked connected lets the Stopped state reach the notification
            // before the messenger is dropped.
            Stop();
            messenger = null;

            if (notificationIntent is not null)
            {
                NotificationService.StopService(notificationIntent, ref broadcastReceiver);
                notificationIntent = null;
            }

            serviceConnected = false;
        }

        #endregion

        #region Internal Methods

        private void OnPlayerPrepared(object sender, EventArgs e)
        {
            // Current and Duration come straight from MediaPlayer, in milliseconds.
            Progress?.Invoke(new MediaStreamProgressEventArgs(player.CurrentPosition, player.Duration));

            OnStateChanged(PlayerStates.Stopped);
        }

        private void OnTimerElapsed(object? sender, ElapsedEventArgs e)
        {
            // Progress is raised only while playing, so a paused player keeps its last reported
            // position.
            if (!player.IsPlaying)
            {
                return;
            }

            Progress?.Invoke(new MediaStreamProgressEventArgs(player.CurrentPosition, player.Duration));
        }

        #endregion

        #region Overrides Methods

        protected override void Gain(bool resumeOnFocusGain, float volume)
        {
            player.SetVolume(volume, volume);
            if (resumeOnFocusGain)
            {
                Play();
            }
        }

        protected override bool Loss()
        {
            bool isPlaying = player.IsPlaying;

            Stop();

            return isPlaying;
        }

        protected override void LossTransient()
        {
            player.SetVolume(DuckVolume, DuckVolume);
        }

        #endregion

        #region Public Methods

        public async Task SetSourceAsync(string? title, Uri? source)
        {
            // The title is stored even when the source is null, which is how a caller clears it.
            currentTitle = title;

            if (source is null)
            {
                return;
            }

            OnStateChanged(PlayerStates.Loading);

            // Reset returns a used MediaPlayer to the idle state, which SetDataSource requires.
            player.Reset();

            await player.SetDataSourceAsync(source.ToString());
            player.Prepare();
        }

        public void OnStateChanged(PlayerStates state)
        {
            this.state = state;

            StateChanged?.Invoke(state);
            if (serviceConnected)
            {
                NotificationMessager.SetSessionToken(messenger, notificationId, state, currentTitle, null);
            }
        }

        public void InitializeNotifications()
        {
            notificationIntent = NotificationService.BindService(this);
        }

        public void TerminateNotifications()
        {
            if (!NotificationService.TryUnbindService(this, notificationId))
            {
                OnServiceDisconnected(NotificationFactory.CreateComponentName<NotificationService>());
            }
        }

        public void Play()
        {
            RequestAudioFocus();

            player.Start();
            timer.Start();

            OnStateChanged(PlayerStates.Playing);
        }

        public void Stop()
        {
            OnStateChanged(PlayerStates.Stopped);

            timer.Stop();
            // Pause keeps the position, so the next Play resumes where playback stopped.
            player.Pause();
            
            AbandonAudioFocus();
        }

        public void Forward()
        {
            // Example: at 40 000 ms of a 60 000 ms item it seeks to 55 000; at 50 000 ms the
            // target 65 000 is past the end, so no seek is made rather than clamping to the end.
            int time = player.CurrentPosition + 15 * 1000; // 15 sec

            if (time < player.Duration)
            {
                player.SeekTo(time);
            }
        }

        public void Backward()
        {
            // Example: at 10 000 ms the target is -5 000, so no seek is made, not even to the
            // start.
            int time = player.CurrentPosition - 15 * 1000; // 15 sec

            if (time > 0)
            {
                player.SeekTo(time);
            }
        }

        #endregion
    }
}
