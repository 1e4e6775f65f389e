/*
 * Adapts MediaStreamPlayer to the shared IPodcastPlayer interface. It maps player states to
 * RadioState, re-raises progress as PodcastProgressEventArgs on the thread pool, and runs Open and
 * Close as background tasks. Open sets the source, waits for preparation and then starts playback;
 * notification display is delegated to the player.
 */
using System;
using System.Timers;
using System.Threading.Tasks;

using PriviTia.Droid.Controls;
using PriviTia.Controls.Services;
using PriviTia.Controls.Events;
using PriviTia.Models;

namespace PriviTia.Droid.Dependencies
{
    public sealed class PodcastPlayer : IPodcastPlayer, IDisposable
    {
        private readonly MediaStreamPlayer player;

        public string Title { get; private set; }

        public event Action<RadioState> StateChanged;
        public event Action<PodcastProgressEventArgs> Progress;
        public event Action Opened;
        public event Action Closed;

        public PodcastPlayer()
        {
            player = new MediaStreamPlayer();
            player.Progress += OnPlayerProgress;
            player.StateChanged += OnPlayerStateChanged;
        }

        public void Dispose()
        {
            player.Dispose();
        }

        private void OnPlayerStateChanged(PlayerStates state)
        {
            switch (state)
            {
                case PlayerStates.Playing: StateChanged?.Invoke(RadioState.Playing); break;
                case PlayerStates.Loading: StateChanged?.Invoke(RadioState.Loading); break;
                // Stopped and any other state become RadioState.Stopped.
                default: StateChanged?.Invoke(RadioState.Stopped); break;
            }
        }

        public void Play()
        {
            player.Play();
        }

        public void Pause()
        {
            player.Stop();
        }

        public void Forward()
        {
            player.Forward();
        }

        public void Backward()
        {
            player.Backward();
        }

        public void Close()
        {
            Task.Run(async () =>
            {
                // Closed is raised before the title is cleared and playback paused.
                Closed?.Invoke();
                Title = string.Empty;
                Pause();
                // With a null source, SetSourceAsync only clears the player's title; the prepared
                // media is not reset.
                await player.SetSourceAsync(null, null);
            });
        }

        public void Open(string title, Uri uri)
        {
            if (uri is null)
            {
                return;
            }

            Task.Run(async () =>
            {
                Title = title;

                await player.SetSourceAsync(title, uri);
                Opened?.Invoke();

                await Task.Yield();

                player.Play();
                // Raised in addition to the Playing state that Play itself reports through
                // OnPlayerStateChanged.
                StateChanged?.Invoke(RadioState.Playing);
            });
        }

        private void OnPlayerProgress(MediaStreamProgressEventArgs args)
        {
            // Each progress tick is re-raised in a separate pool task, so handlers do not run on
            // the UI thread.
            Task.Run(() => Progress?.Invoke(new PodcastProgressEventArgs(args.Current, args.Duration)));
        }

        public void ShowNotifiction()
        {
            player.InitializeNotifications();
        }

        public void CloseNotifiction()
        {
            player.TerminateNotifications();
        }

        public void UpdateNotification(double duration)
        {
        }
    }
}
