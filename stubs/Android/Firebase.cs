// Stand-in for Firebase Analytics: nothing is uploaded; logged events are written to standard
// error as "[analytics] name: item (content type)".
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        static readonly FirebaseAnalytics instance = new FirebaseAnalytics();
        /// <summary>
        /// Starts false, so nothing is written until collection is enabled; real Firebase Analytics
        /// collects by default.
        /// </summary>
        bool enabled;

        public static class Param
        {
            public const string ItemName = "item_name";
            public const string ContentType = "content_type";
        }

        public static FirebaseAnalytics GetInstance(Context context) => instance;

        public void SetAnalyticsCollectionEnabled(bool enabled) => this.enabled = enabled;

        public void SetCurrentScreen(Activity activity, string screenName, string screenClassOverride) { }

        public void LogEvent(string name, Bundle parameters)
        {
            if (enabled)
                Console.Error.WriteLine($"[analytics] {name}: {parameters.GetString(Param.ItemName)} ({parameters.GetString(Param.ContentType)})");
        }
    }
}
