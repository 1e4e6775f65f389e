// Stand-in for the platform's runtime glue: Xamarin.Android's unhandled-exception hook
// (Android.Runtime), the build version (a fixed API level), the manifest attributes and
// annotations, and Xamarin.Essentials' Platform (application context and current activity).
using System;
using Android.OS;

namespace Android.Runtime
{
    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception) => Exception = exception;

        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        /// <summary>Raised for an exception that escapes work on the main looper.</summary>
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        static AndroidEnvironment() => Looper.UncaughtException += Raise;

        static void Raise(Exception exception)
        {
            var args = new RaiseThrowableEventArgs(exception);
            UnhandledExceptionRaiser?.Invoke(Looper.MainLooper, args);
            // On a phone the app would now crash; here it is only reported.
            if (!args.Handled)
                Console.Error.WriteLine($"FATAL EXCEPTION: main{Environment.NewLine}{exception}");
        }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Android.OS
{
    public enum BuildVersionCodes { M = 23, O = 26, Q = 29 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>Fixed at API 29, so the API 26+ paths run.</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }
}

namespace Android.Annotation
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class TargetApiAttribute : Attribute
    {
        public int Value { get; set; }
    }
}

namespace AndroidX.Annotations
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class RequiresApiAttribute : Attribute
    {
        public int Value { get; set; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 1, ScreenSize = 2 }
}

namespace Android.App
{
    /// <summary>The manifest entry of an activity.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    /// <summary>The manifest entry of a service.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>The application's context, there from the start as on a phone.</summary>
        public static Android.Content.Context AppContext { get; } = new Android.Content.ContextWrapper();

        public static Android.App.Activity CurrentActivity { get; private set; }

        public static void Init(Android.App.Activity activity, Bundle bundle) => CurrentActivity = activity;
    }
}
