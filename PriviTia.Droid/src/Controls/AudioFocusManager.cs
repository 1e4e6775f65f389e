/*
 * Wraps the Android audio focus calls for the players. The AudioManager extension fetches the
 * system audio service from a context. The two Request and Abandon pairs cover both platform
 * paths: below API 26 focus is tied to a change listener, and from 26 on to an
 * AudioFocusRequestClass object built elsewhere. Every method looks up the manager from
 * Platform.AppContext and returns default, the enum's zero value Failed, when no manager or no
 * request object is available, instead of throwing.
 */
using System;

using Java.Lang;

using Android.Media;
using Android.Content;
using Android.Runtime;
using Android.Annotation;

using AndroidX.Annotations;

using Xamarin.Essentials;

using AudioFocusRequest = Android.Media.AudioFocusRequest;
using AudioFocusRequestClass = Android.Media.AudioFocusRequestClass;

namespace PriviTia.Droid.Controls
{
    internal static class AudioFocusManager
    {
        /// <summary>
        /// Casts the AudioService system service of the given context; the players call it on
        /// Platform.AppContext.
        /// </summary>
        public static AudioManager AudioManager(this Context context)
        {
            return (AudioManager)context.GetSystemService(Context.AudioService);
        }

        [Obsolete("Need for API lower than 26"), TargetApi(Value = 21)]
        public static AudioFocusRequest Abandon(AudioManager.IOnAudioFocusChangeListener listener)
        {
            AudioManager? manager = AudioManager(Platform.AppContext);
            if (manager is null)
            {
                return default;
            }

            return manager.AbandonAudioFocus(listener);
        }

        [RequiresApi(Value = 26)]
        public static AudioFocusRequest Abandon(AudioFocusRequestClass? audioFocus)
        {
            if (audioFocus is null)
            {
                return default;
            }

            AudioManager? manager = AudioManager(Platform.AppContext);
            if (manager is null)
            {
                return default;
            }
         
            return manager.AbandonAudioFocusRequest(audioFocus);
        }
        
        [Obsolete("Need for API lower than 26"), TargetApi(Value = 21)]
        public static AudioFocusRequest Request(AudioManager.IOnAudioFocusChangeListener listener)
        {
            AudioManager? manager = AudioManager(Platform.AppContext);
            if (manager is null)
            {
                return default;
            }

            // Asks for full, long-term focus on the music stream, the same stream the players read
            // their volume from.
            return manager.RequestAudioFocus(listener, Stream.Music, AudioFocus.Gain);
        }

        [RequiresApi(Value = 26)]
        public static AudioFocusRequest Request(AudioFocusRequestClass audioFocus)
        {
            AudioManager? manager = AudioManager(Platform.AppContext);
            if (manager is null)
            {
                return default;
            }

            return manager.RequestAudioFocus(audioFocus);
        }
    }
}
