using Android.App;
using PriviTia.Controls.Services;
using PriviTia.Droid;
using PriviTia.Droid.Dependencies;
using PriviTia.Views;
using System;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace PriviTia.Tests
{
    /// <summary>
    /// The phone: MainActivity launched once for the whole run (the App and the platform are
    /// process-wide), with its preferences in a file of its own; it is looked at and touched as
    /// the user does, through the Forms stand-in's screen.
    /// </summary>
    public static class Phone
    {
        public const string Logo = "(privitia_logo.png)";

        static readonly Lazy<MainActivity> activity = new Lazy<MainActivity>(() =>
        {
            Preferences.FilePath = Path.Combine(Path.GetTempPath(), $"privitia-app-{Guid.NewGuid():N}.xml");
            return global::Android.App.Activity.Launch<MainActivity>();
        });

        public static MainActivity Activity => activity.Value;

        /// <summary>What the screen shows now, one line each.</summary>
        public static string Text => string.Join(Environment.NewLine, Activity.ReadScreen());

        public static void Tap(string text) =>
            Assert.True(Activity.Tap(text), $"Nothing to tap shows \"{text}\":{Environment.NewLine}{Text}");

        /// <summary>The user types a line (the answer to the open dialog).</summary>
        public static void Type(string line) => Screen.Type(line);

        public static void WaitFor(string text, int seconds = 10) =>
            Assert.True(Activity.WaitFor(text, TimeSpan.FromSeconds(seconds)), $"The screen never showed \"{text}\":{Environment.NewLine}{Text}");

        /// <summary>Back to Home from a section (the back key on Home would ask to quit).</summary>
        public static void Home()
        {
            if (!Text.Contains(Logo))
                Activity.Back();
            WaitFor(Logo);
        }
    }

    [Collection("Station")]
    public class AppTests
    {
        [Fact]
        public void LaunchShowsMainViewWithThePlayers()
        {
            var activity = Phone.Activity;

            Assert.IsType<MainView>(activity.MainPage);
            Assert.Same(activity.FormsApplication, Xamarin.Forms.Application.Current);
            Assert.IsType<PlatformSettings>(DependencyService.Get<IPlatformSettings>());
            Assert.IsType<RadioPlayer>(DependencyService.Get<IRadioPlayer>());
            Assert.IsType<PodcastPlayer>(DependencyService.Get<IPodcastPlayer>());
        }

        [Fact]
        public void StartScreenShowsTheStoredStream()
        {
            Phone.Home();

            Phone.WaitFor("Standard quality (128 kbps)");
            Assert.Contains("[Tracks]", Phone.Text);
        }

        [Fact]
        public void TracksShowsTheRecentTracks()
        {
            Phone.Home();

            Phone.Tap("Tracks");

            Phone.WaitFor("- 12:12  Iron Valley & The Sparks – Steel Horizon");
            Assert.DoesNotContain(Phone.Logo, Phone.Text);
            Phone.Tap("Close");
            Phone.WaitFor(Phone.Logo);
        }
    }
}
