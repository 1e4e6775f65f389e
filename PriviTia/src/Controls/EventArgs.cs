using System;

namespace PriviTia.Controls.Events
{
    /// <summary>
    /// A platform-reported exception; a handler sets Handled once it has dealt with it.
    /// </summary>
    public class ExceptionHandlerEventArgs : EventArgs
    {
        public Exception Exception { get; }
        public bool Handled { get; set; }

        public ExceptionHandlerEventArgs(Exception exception)
        {
            Exception = exception;
        }
    }

    /// <summary>
    /// Podcast position and length, given in milliseconds; Progress is the played part from 0 to 1.
    /// </summary>
    public class PodcastProgressEventArgs : EventArgs
    {
        public TimeSpan Current { get; }
        public TimeSpan Duration { get; }
        public double Progress => Duration > TimeSpan.Zero ? Current.TotalMilliseconds / Duration.TotalMilliseconds : 0;

        public PodcastProgressEventArgs(int current, int duration)
        {
            Current = TimeSpan.FromMilliseconds(current);
            Duration = TimeSpan.FromMilliseconds(duration);
        }
    }
}
