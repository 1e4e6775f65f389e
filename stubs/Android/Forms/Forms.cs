// Stand-in for Xamarin.Forms.Platform.Android's Forms.Init: the platform services Xamarin.Forms
// asks of its head (main thread, timers, animation ticker, named sizes, system styles), all on the
// main looper.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly object gate = new object();

        public static bool IsInitialized { get; private set; }

        /// <summary>Once per process; later calls (a relaunched activity, tests) change nothing.</summary>
        public static void Init(Android.Content.Context activity, Bundle bundle)
        {
            lock (gate)
            {
                if (IsInitialized)
                    return;
                Device.PlatformServices = new PlatformServices();
                Device.Info = new PhoneInfo();
                // Always Phone here, whereas Xamarin.Forms on Android picks the idiom from the
                // device's screen.
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
                IsInitialized = true;
            }
        }

        sealed class PlatformServices : IPlatformServices
        {
            static readonly Looper looper = Looper.MainLooper;

            public bool IsInvokeRequired => !looper.IsCurrentThread;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// Always Unspecified here; Xamarin.Forms on Android reads the system's night mode to
            /// give Light or Dark.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

            public void BeginInvokeOnMainThread(Action action) => looper.Post(action);

            public Ticker CreateTicker() => new LooperTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            /// <summary>Android's sizes in scaled pixels.</summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10,
                NamedSize.Small => 14,
                NamedSize.Medium => 17,
                NamedSize.Large => 22,
                NamedSize.Body => 16,
                NamedSize.Header => 96,
                NamedSize.Title => 24,
                NamedSize.Subtitle => 16,
                NamedSize.Caption => 12,
                _ => 14,
            };

            /// <summary>
            /// Every name gives Color.Default here, unlike Xamarin.Forms, which looks up Android's
            /// system colors.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Java.Net.Http.Client.GetStreamAsync(uri, cancellationToken);

            /// <summary>
            /// Throws here; Xamarin.Forms on Android gives the application's isolated store.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on the stand-in.");

            public void OpenUriAction(Uri uri) => Screen.Write($"[browser] {uri}");

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                void Tick()
                {
                    if (callback())
                        looper.Post(Tick, (long)interval.TotalMilliseconds);
                }
                looper.Post(Tick, (long)interval.TotalMilliseconds);
            }

            public void QuitApplication() => Screen.Write("[quit]");

            /// <summary>Nothing is drawn to measure; every view asks for a small box.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(40, 20));
        }

        /// <summary>Animation frames about every 16 ms on the main looper while any animation runs.</summary>
        sealed class LooperTicker : Ticker
        {
            int generation;

            protected override void EnableTimer()
            {
                var current = Interlocked.Increment(ref generation);
                Looper.MainLooper.Post(() => Tick(current), 16);
            }

            protected override void DisableTimer() => Interlocked.Increment(ref generation);

            void Tick(int current)
            {
                if (current != Volatile.Read(ref generation))
                    return;
                SendSignals();
                if (current == Volatile.Read(ref generation))
                    Looper.MainLooper.Post(() => Tick(current), 16);
            }
        }

        sealed class PhoneInfo : DeviceInfo
        {
            /// <summary>
            /// Fixed sizes here; Xamarin.Forms reads them from the device's display metrics.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        /// <summary>The Device.Styles every application looks up while it is built.</summary>
        sealed class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                var resources = new ResourceDictionary();
                // Each style is empty here, while Xamarin.Forms' Android styles carry setters
                // taken from the system's text appearances.
                foreach (var key in new[] { Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey, Device.Styles.BodyStyleKey,
                    Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey, Device.Styles.CaptionStyleKey })
                    resources[key] = new Style(typeof(Label));
                return resources;
            }
        }
    }
}
