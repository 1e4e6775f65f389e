// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity: the activity that shows a
// Xamarin.Forms application. Its page is drawn as text on the Screen (ReadScreen, PrintScreen),
// touched by name (Tap, Swipe, Back), its alerts and action sheets are asked on the Screen
// and answered by the next typed line, and the activity's lifecycle reaches the application.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {

        Application application;
        bool started;
        bool paused;

        /// <summary>The activity that shows the application now.</summary>
        public static FormsAppCompatActivity Current { get; private set; }

        /// <summary>True while a dialog (this activity's or the platform's) waits for a typed line.</summary>
        public static bool IsDialogOpen => Screen.IsReading;

        public Application FormsApplication => application;

        /// <summary>The activity's content: the application's main page.</summary>
        public Page MainPage => application?.MainPage;

        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Application.Current = application;
            Current = this;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, OnAlert);
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, OnActionSheet);
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    ShowMainPage();
            };
            ShowMainPage();
        }

        void ShowMainPage()
        {
            if (MainPage is Page page && !page.IsPlatformEnabled)
            {
                // A page sends its alerts only once a platform shows it.
                page.IsPlatformEnabled = true;
                page.SendAppearing();
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!started)
                application?.SendStart();
            started = true;
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (paused)
                application?.SendResume();
            paused = false;
        }

        protected override void OnPause()
        {
            paused = true;
            application?.SendSleep();
            base.OnPause();
        }

        protected override void OnDestroy()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            if (Current == this)
                Current = null;
            base.OnDestroy();
        }

        /// <summary>The page takes the back key first; if it leaves it, the activity finishes.</summary>
        public override void OnBackPressed()
        {
            if (MainPage?.SendBackButtonPressed() != true)
                Finish();
        }

        void OnAlert(Page sender, AlertArguments args)
        {
            var buttons = new[] { args.Accept, args.Cancel }.Where(b => b != null).ToArray();
            var text = string.Join(": ", new[] { args.Title, args.Message }.Where(t => !string.IsNullOrEmpty(t)));
            _ = AskAsync(new[] { $"[alert] {text} {string.Join(" ", buttons.Select(b => $"[{b}]"))}" }, buttons,
                answer => args.SetResult(answer != null && answer == args.Accept));
        }

        void OnActionSheet(Page sender, ActionSheetArguments args)
        {
            var buttons = (args.Buttons ?? Enumerable.Empty<string>()).Append(args.Destruction).Append(args.Cancel).Where(b => b != null).ToArray();
            _ = AskAsync(new[] { $"[action sheet] {args.Title}" }.Concat(buttons.Select(b => $"  [{b}]")), buttons,
                answer => args.SetResult(answer ?? args.Cancel));
        }

        /// <summary>Shows a dialog and answers it with the first typed line naming a button.</summary>
        static async Task AskAsync(IEnumerable<string> lines, string[] buttons, Action<string> answer)
        {
            foreach (var line in lines)
                Screen.Write(line);
            while (true)
            {
                var typed = (await Screen.ReadLineAsync())?.Trim();
                var button = typed is null ? null : buttons.FirstOrDefault(b => string.Equals(b, typed, StringComparison.OrdinalIgnoreCase));
                if (button != null || typed is null)
                {
                    Looper.MainLooper.Post(() => answer(button));
                    return;
                }
                Screen.Write("[dialog] press " + string.Join(" or ", buttons));
            }
        }

        ScreenReader Read() => MainPage is Page page ? new ScreenReader(page) : throw new InvalidOperationException("No application is loaded.");

        /// <summary>The lines the screen shows now.</summary>
        public IReadOnlyList<string> ReadScreen() => OnMainLooper(() => Read().Lines);

        /// <summary>Shows the screen on standard output and returns its lines.</summary>
        public IReadOnlyList<string> PrintScreen()
        {
            var lines = ReadScreen();
            Screen.Write("---- screen ----");
            foreach (var line in lines)
                Screen.Write(line);
            Screen.Write("----------------");
            return lines;
        }

        /// <summary>
        /// Taps the nth thing (from 1) that shows the text as its caption, name or item text, else
        /// the nth whose caption contains it; false if there is none.
        /// </summary>
        public bool Tap(string text, int nth = 1) => !string.IsNullOrWhiteSpace(text) && OnMainLooper(() =>
        {
            var targets = Read().Targets;
            var exact = targets.Where(t => t.Names.Any(n => string.Equals(n, text.Trim(), StringComparison.OrdinalIgnoreCase))).ToList();
            var near = targets.Where(t => t.Names.Any(n => n?.Contains(text.Trim(), StringComparison.OrdinalIgnoreCase) == true)).ToList();
            var tap = (exact.Count > 0 ? exact : near).ElementAtOrDefault(nth - 1).Tap;
            tap?.Invoke();
            return tap != null;
        });

        /// <summary>Turns the first visible carousel to its next item; false if there is none.</summary>
        public bool Swipe() => OnMainLooper(() =>
        {
            var carousel = Read().Carousels.FirstOrDefault();
            var items = carousel?.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var index = carousel?.CurrentItem is null ? carousel?.Position ?? 0 : items.IndexOf(carousel.CurrentItem);
            if (carousel is null || index + 1 >= items.Count)
                return false;
            carousel.Position = index + 1;
            carousel.CurrentItem = items[index + 1];
            return true;
        });

        /// <summary>The back key.</summary>
        public void Back() => OnMainLooper(() =>
        {
            OnBackPressed();
            return true;
        });

        /// <summary>
        /// Waits until the main looper is idle and the screen stops changing and shows nothing
        /// loading, at most the given time (1.5 s by default); returns the screen's lines.
        /// </summary>
        public IReadOnlyList<string> Settle(TimeSpan? longest = null)
        {
            var end = DateTime.UtcNow + (longest ?? TimeSpan.FromSeconds(1.5));
            Looper.MainLooper.WaitIdle(longest ?? TimeSpan.FromSeconds(1.5));
            var lines = ReadScreen();
            while (DateTime.UtcNow < end)
            {
                Thread.Sleep(150);
                Looper.MainLooper.WaitIdle(TimeSpan.FromMilliseconds(500));
                var now = ReadScreen();
                var same = now.SequenceEqual(lines);
                lines = now;
                if (same && !lines.Any(line => line.Contains("[loading]")))
                    break;
            }
            return lines;
        }

        /// <summary>Waits until a line of the screen contains the text; false when the time is up.</summary>
        public bool WaitFor(string text, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (!ReadScreen().Any(line => line.Contains(text, StringComparison.OrdinalIgnoreCase)))
            {
                if (DateTime.UtcNow >= end)
                    return false;
                Thread.Sleep(100);
            }
            return true;
        }
    }
}
