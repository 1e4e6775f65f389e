// Stand-in for Android's activity manager: it starts an activity as the launcher does (created
// with no saved state, started, resumed) and finishes it (paused, stopped, destroyed), each
// callback on the main looper.
using System;
using System.Runtime.ExceptionServices;
using Android.OS;

namespace Android.App
{
    public partial class Activity
    {
        public bool IsDestroyed { get; private set; }

        public static T Launch<T>() where T : Activity, new() => OnMainLooper(() =>
        {
            var activity = new T();
            activity.OnCreate(null);
            activity.OnStart();
            activity.OnResume();
            return activity;
        });

        public void Finish() => OnMainLooper(() =>
        {
            if (IsDestroyed)
                return false;
            IsDestroyed = true;
            OnPause();
            OnStop();
            OnDestroy();
            return true;
        });

        /// <summary>Runs on the main looper and waits; an exception there is thrown here as it was.</summary>
        protected static TResult OnMainLooper<TResult>(Func<TResult> func)
        {
            try
            {
                return Looper.MainLooper.Run(func);
            }
            catch (AggregateException e) when (e.InnerException != null && !Looper.MainLooper.IsCurrentThread)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
