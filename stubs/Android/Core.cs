// Stand-in for Android's Context, Activity and Bundle: the shell the other stand-in files extend
// (they are partial, so each part of the platform keeps its own file).
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void PutString(string key, string value) => values[key] = value;
        public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;
        public void PutInt(string key, int value) => values[key] = value;
        public int GetInt(string key) => values.TryGetValue(key, out var v) && v is int i ? i : 0;
        public void PutParcelable(string key, Java.Lang.Object value) => values[key] = value;
        public Java.Lang.Object GetParcelable(string key) => values.TryGetValue(key, out var v) ? v as Java.Lang.Object : null;
    }
}

namespace Android.Content
{
    public partial class Context : Java.Lang.Object
    {
    }

    public partial class ContextWrapper : Context
    {
    }
}

namespace Android.App
{
    public partial class Activity : Android.Content.ContextWrapper
    {
        /// <summary>
        /// These are empty here, so an override that skips the base call goes unnoticed; Android
        /// throws SuperNotCalledException in that case.
        /// </summary>
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        /// <summary>
        /// Does nothing here; Android's default finishes the activity.
        /// </summary>
        public virtual void OnBackPressed() { }
    }
}
