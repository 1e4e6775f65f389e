/*
 * Base class for both players that turns audio focus changes and ExoPlayer errors into three
 * abstract hooks: Gain, Loss and LossTransient. Subclasses call RequestAudioFocus before playing
 * and AbandonAudioFocus after stopping. OnAudioFocusChange then picks the hook and keeps two
 * values across calls: whether playback should resume on the next gain, and which volume to
 * restore. The empty virtual listener members let a subclass override only the events it needs.
 */
using System;

using Java.Lang;

using Android.OS;
using Android.Media;
using Android.Runtime;
using Android.Support.V4.Media.Session;

using Xamarin.Essentials;

using Com.Google.Android.Exoplayer2;
using Com.Google.Android.Exoplayer2.Source;
using Com.Google.Android.Exoplayer2.Trackselection;

using Timeline = Com.Google.Android.Exoplayer2.Timeline;

namespace PriviTia.Droid.Controls
{
    public abstract class AudioFocusPlayerListener : MediaSessionCompat.Callback, IPlayerEventListener, AudioManager.IOnAudioFocusChangeListener
    {
        /// <summary>
        /// Set by RequestAudioFocus on API 26 and later and kept afterwards, so once any request
        /// was made AbandonAudioFocus takes the request-object path; null means the listener path.
        /// </summary>
        private AudioFocusRequestClass? audioFocus;
        /// <summary>
        /// Music stream volume read at construction and again on each transient loss; it is the
        /// value handed to Gain.
        /// </summary>
        private int defaultVolume;
        /// <summary>
        /// Result of the last Loss call, that is whether playback was on when focus went; the next
        /// gain consumes and clears it.
        /// </summary>
        private bool resumeOnFocusGain;

        /// <summary>
        /// The player volume both players duck to on a transient loss.
        /// </summary>
        protected const float DuckVolume = 0.2f;

        protected abstract void Gain(bool resumeOnFocusGain, float volume);
        /// <summary>
        /// Must stop playback and return whether it was playing, which decides whether the next
        /// gain resumes it.
        /// </summary>
        protected abstract bool Loss();
        protected abstract void LossTransient();

        protected AudioFocusPlayerListener()
        {
            audioFocus = null;
            resumeOnFocusGain = false;

            defaultVolume = Platform.AppContext.AudioManager().GetStreamVolume(Stream.Music);
        }

        #region IPlayer Event Listener

        public virtual bool OnAccessDenied() => false;
        public virtual void OnPlayerStateChanged(bool playWhenReady, int playbackState) { }
        public virtual void OnIsPlayingChanged(bool isPlaying) { }
        public virtual void OnLoadingChanged(bool isLoading) { }
        public virtual void OnPlaybackParametersChanged(PlaybackParameters? playbackParameters) { }
        public virtual void OnPlaybackSuppressionReasonChanged(int playbackSuppressionReason) { }
        public virtual void OnPositionDiscontinuity(int reason) { }
        public virtual void OnRepeatModeChanged(int repeatMode) { }
        public virtual void OnSeekProcessed() { }
        public virtual void OnShuffleModeEnabledChanged(bool shuffleModeEnabled) { }
        public virtual void OnTimelineChanged(Timeline? timeline, int reason) { }
        public virtual void OnTracksChanged(TrackGroupArray? trackGroups, TrackSelectionArray? trackSelections) { }

        public void OnPlayerError(ExoPlaybackException error)
        {
            // Only an exact match on the message of a 401 response takes the access-denied path; a
            // subclass that returns true from OnAccessDenied has handled it, otherwise the user
            // sees a toast.
            if (error.Message == "com.google.android.exoplayer2.upstream.HttpDataSource$InvalidResponseCodeException: Response code: 401")
            {
                if (!OnAccessDenied())
                {
                    Android.Widget.Toast.MakeText(Platform.AppContext, "Access Denied! Please check your credentials or select another source.", Android.Widget.ToastLength.Long)?.Show();
                }

                error.Dispose();
            }
            else
            {
                // Any other error leaves the player idle: playback stops as on a loss of focus, so
                // it is not still shown as playing.
                Loss();
            }
        }

        #endregion
        #region IAudioFocusChangeListener Impl

        public void OnAudioFocusChange([GeneratedEnum] AudioFocus focusChange)
        {
            switch (focusChange)
            {
                // Gain - possible
                case AudioFocus.Gain:
                case AudioFocus.GainTransient:
                case AudioFocus.GainTransientExclusive:
                case AudioFocus.GainTransientMayDuck:
                    // Example: a permanent loss while playing makes Loss return true; the next
                    // gain calls Gain(true, volume), the subclass plays again, and the flag is
                    // reset so a later gain does not restart playback.
                    Gain(resumeOnFocusGain, defaultVolume);
                    resumeOnFocusGain = false;
                    break;

                // Loss - possible
                case AudioFocus.Loss:
                    resumeOnFocusGain = Loss();
                    break;

                case AudioFocus.LossTransient:
                case AudioFocus.LossTransientCanDuck:
                    // The volume is saved before ducking so the following gain can pass it back.
                    defaultVolume = Platform.AppContext.AudioManager().GetStreamVolume(Stream.Music);
                    LossTransient();
                    break;
            }
        }

        #endregion

        #region Audio Focus

        protected void AbandonAudioFocus()
        {
            if (audioFocus is not null)
            {
                AudioFocusManager.Abandon(audioFocus);
            }
            else
            {
                AudioFocusManager.Abandon(this);
            }
        }

        protected void RequestAudioFocus()
        {
            // From API 26 (O) a new request object is made on each request and remembered for
            // abandoning.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                audioFocus = MediaFactory.CreateAudioFocus(this);
                AudioFocusManager.Request(audioFocus);
            }
            else
            {
                AudioFocusManager.Request(this);
            }
        }

        #endregion
    }
}
