using Android.App;
using Android.OS;
using PriviTia.Controls.Services;
using PriviTia.Droid;
using PriviTia.Droid.Dependencies;
using PriviTia.Server;
using PriviTia.Views;
using PowerButton = PriviTia.Views.Controls.PowerButton;
using System;
using System.Xml.Linq;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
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

        static readonly StringBuilder printed = new StringBuilder();

        static readonly Lazy<MainActivity> activity = new Lazy<MainActivity>(() =>
        {
            Console.SetOut(new Tee(Console.Out));
            Console.SetError(new Tee(Console.Error));
            Preferences.FilePath = Path.Combine(Path.GetTempPath(), $"privitia-app-{Guid.NewGuid():N}.xml");
            return global::Android.App.Activity.Launch<MainActivity>();
        });

        public static MainActivity Activity => activity.Value;

        /// <summary>What the screen shows now, one line each.</summary>
        public static string Text => string.Join(Environment.NewLine, Activity.ReadScreen());

        public static void Tap(string text, int nth = 1) =>
            Assert.True(Activity.Tap(text, nth), $"Nothing to tap shows \"{text}\":{Environment.NewLine}{Text}");

        /// <summary>The user types a line (the answer to the open dialog).</summary>
        public static void Type(string line) => Screen.Type(line);

        public static void WaitFor(string text, int seconds = 10) =>
            Assert.True(Activity.WaitFor(text, TimeSpan.FromSeconds(seconds)), $"The screen never showed \"{text}\":{Environment.NewLine}{Text}");

        /// <summary>Back to Home from a section (the back key on Home would ask to quit); the printed log starts anew.</summary>
        public static void Home()
        {
            if (!Text.Contains(Logo))
                Activity.Back();
            WaitFor(Logo);
            lock (printed)
                printed.Clear();
        }

        /// <summary>What the phone printed since Home: dialogs, toasts, the browser, analytics.</summary>
        public static string Printed
        {
            get { lock (printed) return printed.ToString(); }
        }

        public static void Eventually(Func<bool> condition, int seconds = 10)
        {
            for (var end = DateTime.UtcNow.AddSeconds(seconds); !condition() && DateTime.UtcNow < end;)
                Thread.Sleep(50);
            Assert.True(condition(), Text + Environment.NewLine + Printed);
        }

        public static void WaitPrinted(string text) => Eventually(() => Printed.Contains(text));

        /// <summary>Answers the dialogs to come, one line each, and waits until none is open.</summary>
        public static void Answer(params string[] lines)
        {
            foreach (var line in lines)
                Type(line);
            Eventually(() => !MainActivity.IsDialogOpen && Activity.Settle().Count > 0);
        }

        public static Notification Notification(int id) => NotificationManager.Posted.TryGetValue(id, out var n) ? n : null;

        /// <summary>Standard output and error, still shown, and kept for the tests.</summary>
        sealed class Tee : TextWriter
        {
            readonly TextWriter inner;
            public Tee(TextWriter inner) => this.inner = inner;
            public override Encoding Encoding => inner.Encoding;
            public override void Write(char value) => inner.Write(value);
            public override void WriteLine(string value)
            {
                lock (printed)
                    printed.AppendLine(value);
                inner.WriteLine(value);
            }
        }
    }

    /// <summary>
    /// The app's jobs, driven from MainActivity as the user does, against the station stand-in.
    /// </summary>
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
        public void StartScreenShowsTheStoredStreamAndTheAdsBanner()
        {
            Phone.Home();

            Phone.WaitFor("Standard quality (128 kbps)");
            Assert.Contains("[ad ca-app-pub-3940256099942544/6300978111]", Phone.Text);
        }

        [Fact]
        public void PowerButtonPlaysTheStreamAndTheNotificationStopsIt()
        {
            Phone.Home();
            var requests = Station.StreamRequests.Count;
            var activeChanged = false;
            Phone.Activity.MainPage.Descendants().OfType<PowerButton>().Single().PropertyChanged += (sender, e) => activeChanged |= e.PropertyName == nameof(PowerButton.Active);

            Phone.Tap("Play");
            Phone.WaitFor("[Play] (ActiveNormal)");
            Assert.True(activeChanged);
            Phone.Eventually(() => Station.StreamRequests.Skip(requests).Any(r => r.Path == "/stream/128"));
            Phone.Eventually(() => Phone.Notification(201)?.Actions.Any(a => a.Title == "Pause") == true);

            Looper.MainLooper.Run(Phone.Notification(201).Actions.Single().ActionIntent.Send);
            Phone.Eventually(() => !Phone.Text.Contains("(ActiveNormal)") && Phone.Notification(201)?.Actions.Single().Title == "Play");
        }

        [Fact]
        public void PremiumNeedsASubscriberLogin()
        {
            Phone.Home();
            Phone.Tap("Menu");
            Phone.Answer("Settings");
            Phone.Tap("Stream quality");
            Phone.Answer("Premium quality (320 kbps)", "OK");
            Phone.WaitPrinted("The premium stream needs a premium login first.");

            Phone.Tap("Username");
            Phone.Answer("fan", "pass", "OK", "OK");
            Phone.WaitPrinted("Access denied: this login has no premium subscription.");

            Station.AddSubscriber("fan", "pass");
            Phone.Tap("Username");
            Phone.Answer("fan", "pass", "OK");
            Phone.WaitFor("[Username  fan]");
            Assert.DoesNotContain(">pass<", File.ReadAllText(Preferences.FilePath));
            Phone.Tap("Stream quality");
            Phone.Answer("Premium quality (320 kbps)");
            Phone.WaitFor("320kbps");

            var requests = Station.StreamRequests.Count;
            Phone.Tap("Play");
            Phone.WaitFor("[Play] (ActiveNormal)");
            Phone.Eventually(() => Station.StreamRequests.Skip(requests).Any(r => r.Path == "/stream/premium" && r.Authorization == "Basic ZmFuOnBhc3M="));
            Phone.Tap("Play");
            Phone.Tap("Stream quality");
            Phone.Answer("Standard quality (128 kbps)");
            Phone.WaitFor("128kbps");
        }

        [Fact]
        public void NowPlayingChangesAndTitlesTheNotification()
        {
            Phone.Home();
            var song = Phone.Activity.ReadScreen().Last();

            Phone.Eventually(() => Phone.Activity.ReadScreen().Last() != song, 15);
            Phone.Eventually(() => Phone.Notification(201)?.Text == Phone.Activity.ReadScreen().Last());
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

        [Fact]
        public void HardNewsShowsThePagesAndOpensLinksInTheBrowser()
        {
            Phone.Home();
            Phone.Tap("News");
            Phone.WaitFor("Iron Valley return after four years.");

            Phone.Tap("full interview");
            Phone.WaitPrinted("[browser] http://localhost:5080/articles/1");
            Phone.Tap("Share");
            Phone.WaitPrinted("[share] HardNews: Iron Valley announce Steel Horizon");
            Assert.True(Phone.Activity.Swipe());
            Phone.WaitFor("see the line-up");
            Phone.Tap("Back");
            Phone.WaitFor(Phone.Logo);
        }

        [Fact]
        public void TourDetailsOpenShareAndClose()
        {
            Phone.Home();
            Phone.Tap("Tours");
            var tour = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "data", "tourdates.xml")).Descendants("item").First();
            Phone.WaitFor(tour.Element("title").Value);

            Phone.Tap(tour.Element("title").Value);
            Phone.WaitFor("[Back]");
            Phone.Tap("Share");
            Phone.WaitPrinted($"[share] {tour.Element("title").Value} | {tour.Element("title").Value} | {tour.Element("link").Value}");
            Phone.Tap("Back");
            Phone.Eventually(() => !Phone.Text.Contains("[Back]"));
            Phone.Tap("Close");
            Phone.WaitFor(Phone.Logo);
        }

        [Fact]
        public void PodcastPlaysWithProgressAndMinimizesToHome()
        {
            Phone.Home();
            Phone.Tap("Podcasts");
            Phone.WaitFor("Backstage: Iron Valley");

            Phone.Tap("Backstage: Iron Valley");
            Phone.Tap("Play", 2);
            Phone.WaitFor("[Pause]");
            Phone.Eventually(() => Phone.Notification(202)?.ToString() == "PriviTia | Backstage: Iron Valley | actions: Pause");
            Phone.Tap("Forward");
            Phone.WaitFor("00:1");

            Looper.MainLooper.Run(Phone.Notification(202).Actions.Single().ActionIntent.Send);
            Phone.Eventually(() => Phone.Activity.ReadScreen().Contains("[Play]"));
            var progress = Phone.Activity.ReadScreen().Single(line => line.Contains("[progress"));
            Thread.Sleep(1500);
            Assert.Contains(progress, Phone.Activity.ReadScreen());

            Phone.Tap("Play", 2);
            Phone.WaitFor("[Pause]");
            Phone.Tap("Minimize");
            Phone.WaitFor(Phone.Logo);
            Phone.WaitFor("Backstage: Iron Valley  [Close]");
            Phone.Tap("Close");
            Phone.Eventually(() => !Phone.Text.Contains("Backstage: Iron Valley") && Phone.Notification(202) is null);
        }

        [Fact]
        public void MenuLinkOpensInTheBrowser()
        {
            Phone.Home();

            Phone.Tap("Menu");
            Phone.Answer("Website");

            Phone.WaitPrinted("[browser] http://localhost:5080/");
        }

        [Fact]
        public void StreamQualityChangesTheHomeTitle()
        {
            Phone.Home();
            Phone.Tap("Menu");
            Phone.Answer("Settings");

            Phone.Tap("Stream quality");
            Phone.Answer("Low quality (64 kbps)");
            Phone.Tap("Close");
            Phone.WaitFor("Low quality (64 kbps)");

            Phone.Tap("Menu");
            Phone.Answer("Settings");
            Phone.Tap("Stream quality");
            Phone.Answer("Standard quality (128 kbps)");
            Phone.Tap("Close");
            Phone.WaitFor("Standard quality (128 kbps)");
        }

        [Fact]
        public void BackGoesHomeAndAsksToQuitThere()
        {
            Phone.Home();
            Phone.Tap("Tours");
            Phone.Eventually(() => !Phone.Text.Contains(Phone.Logo));

            Phone.Activity.Back();
            Phone.WaitFor(Phone.Logo);
            Assert.DoesNotContain("[alert]", Phone.Printed);
            Phone.Activity.Back();
            Phone.WaitPrinted("[alert] PriviTia: Do you want to quit? [OK] [Cancel]");
            Phone.Answer("Cancel");
        }

        [Fact]
        public void ErrorsAreLogged()
        {
            Phone.Home();
            Exception error = null;
            try
            {
                try { throw new InvalidOperationException("The station is silent"); }
                catch (Exception inner) { throw new Exception("outer", inner); }
            }
            catch (Exception e) { error = e; }

            Global.UnhandledException(error, true);

            Phone.WaitPrinted("[analytics] Error: The station is silent (AppTests.ErrorsAreLogged)");
        }
    }
}
