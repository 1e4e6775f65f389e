/*
 * Adapts LiveStreamPlayer to the shared IRadioPlayer interface, mapping its states to RadioState
 * and forwarding source, title and notification calls. Toggle flips playback based on IsPlaying,
 * which reflects the intent to play, so a stream that is still buffering is stopped too.
 */
using System;
using System.Runtime.CompilerServices;

using Java.Net;

using PriviTia.Controls.Services;
using PriviTia.Droid.Controls;
using PriviTia.Droid.Services;
using PriviTia.Models;

namespace PriviTia.Droid.Dependencies
{
    public sealed class RadioPlayer : IRadioPlayer, IDisposable
    {
        /// <summary>
        /// Matches LiveStreamPlayer's notification id, so Dispose unbinds that player's
        /// notification.
        /// </summary>
        const int notificationId = 201;
        
        private readonly LiveStreamPlayer player;

        public event Action<RadioState> StateChanged;

        public RadioPlayer()
        {
            player = new LiveStreamPlayer();
            player.StateChanged += OnPlayerStateChanged;
        }

        public void Dispose()
        {
            // The notification service is unbound before the player is disposed.
            NotificationService.TryUnbindService(player, notificationId);
            player.Dispose();
        }

        public void SetSource(Uri uri, params string[] extraHeaders)
        {
            player.SetSource(uri, extraHeaders);
        }

        public void UpdateNotification(string title, int kbps)
        {
            player.SetCurrentTitle(title);
        }

        public void Toggle()
        {
            if (player.IsPlaying)
            {
                player.Stop();
                return;
            }

            player.Play();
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

        public void ShowNotifiction()
        {
            player.InitializeNotifications();
        }

        public void CloseNotifiction()
        {
            player.TerminateNotifications();
        }
    }
}
