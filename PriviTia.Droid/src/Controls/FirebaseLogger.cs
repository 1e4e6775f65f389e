/*
 * Sends screen names and caught exceptions to Firebase Analytics. Initialize must run first; until
 * then instance is null and every call is silently dropped.
 */
using System.Diagnostics;
using Android.OS;
using Firebase.Analytics;
using Xamarin.Essentials;

namespace PriviTia.Droid.Controls {

    public static class FirebaseLogger {

        private static FirebaseAnalytics instance;

        public static void Initialize() {
            instance = FirebaseAnalytics.GetInstance(Platform.AppContext);
            instance.SetAnalyticsCollectionEnabled(true);
        }

        public static void SetScreenName(string screenName) {
            instance?.SetCurrentScreen(Platform.CurrentActivity, screenName, Platform.CurrentActivity.GetType().Name);
        }

        public static void SendError(System.Exception ex) {
            StackTrace stackTrace = new StackTrace(ex);
            // Frame 0 is the method where the exception was thrown; it is logged as Class.Method
            // together with the message and the full stack trace under the event name Error.
            var method = stackTrace.GetFrame(0).GetMethod();
            string classname = method.DeclaringType.Name;
            Bundle bundle = new Bundle();
            bundle.PutString(FirebaseAnalytics.Param.ItemName, ex.Message);
            bundle.PutString(FirebaseAnalytics.Param.ContentType, classname + "." + method.Name);
            bundle.PutString("content", ex.StackTrace);
            instance?.LogEvent("Error", bundle);
        }

    }

}
