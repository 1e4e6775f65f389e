/*
 * Immutable pair of playback position and total duration, which MediaStreamPlayer fills from
 * MediaPlayer in milliseconds.
 */
using System;

namespace PriviTia.Droid.Controls
{
    public class MediaStreamProgressEventArgs : EventArgs
    {
        public int Current { get; }

        public int Duration { get; }

        public MediaStreamProgressEventArgs(int current, int duration)
        {
            Current = current;
            Duration = duration;
        }
    }
}
