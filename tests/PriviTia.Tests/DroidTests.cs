/*
 * Drives the Android players and PlatformSettings against the station at localhost:5080. Every
 * player call is routed through the main looper with OnMain. Because state changes and
 * notifications arrive later, assertions poll with Until. The Radio helper records a RadioPlayer's
 * states in arrival order. It uses reflection to read private fields: the underlying player's
 * volume, and whether the broadcast receiver exists yet. Tests that count the station's
 * StreamRequests first take a snapshot of the count and look only at entries added after it, so
 * requests left by earlier tests do not interfere.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using PriviTia.Droid.Controls;
using PriviTia.Droid.Dependencies;
using PriviTia.Models;
using PriviTia.Server;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xunit;

namespace PriviTia.Tests
{
    /// <summary>
    /// The Android head's players and settings on the stand-in platform, whose state (looper,
    /// focus, notifications, screen) is process-wide: hence all in the one Station collection.
    /// </summary>
    [Collection("Station")]
    public class DroidTests
    {
        const string Stream128 = "http://localhost:5080/stream/128";
        const string Premium = "http://localhost:5080/stream/premium";
        const string Episode = "http://localhost:5080/podcasts/media/backstage-iron-valley.wav";

        /// <summary>
        /// Hands the work to Looper.MainLooper.Run and returns its value; the void overload below
        /// does the same for actions.
        /// </summary>
        static T OnMain<T>(Func<T> work) => Looper.MainLooper.Run(work);

        static void OnMain(Action work) => Looper.MainLooper.Run(work);

        /// <summary>
        /// Polls every 20 ms until the condition holds or ten seconds pass.
        /// </summary>
        static async Task Until(Func<bool> condition)
        {
            for (var end = DateTime.UtcNow.AddSeconds(10); !condition() && DateTime.UtcNow < end;)
                await Task.Delay(20);
            // Checks the condition once more, so a timeout fails the test instead of returning
            // quietly.
            Assert.True(condition());
        }

        /// <summary>
        /// If the field name is wrong, GetField returns null and the GetValue call throws, so a
        /// renamed private field fails the test loudly.
        /// </summary>
        static object Field(object owner, string name) =>
            owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        /// <summary>
        /// Builds a Basic header value, "Basic " plus the base64 of the UTF-8 bytes of user and
        /// pass joined by a colon, without the "Authorization:" name.
        /// </summary>
        static string Basic(string user, string pass) => "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + pass));

        /// <summary>A RadioPlayer as MainActivity makes it, with its states in order (repeats folded).</summary>
        sealed class Radio : IDisposable
        {
            public readonly RadioPlayer Player = OnMain(() => new RadioPlayer());
            public readonly ConcurrentQueue<RadioState> States = new ConcurrentQueue<RadioState>();

            public Radio(string url, params string[] headers)
            {
                // Each state is compared with the last one recorded, so a repeat such as Playing
                // then Playing is stored once. The handler is attached before SetSource, so any
                // state raised while the source is set is also caught.
                Player.StateChanged += state => { if (Last != state) States.Enqueue(state); };
                OnMain(() => Player.SetSource(new Uri(url), headers));
            }

            /// <summary>
            /// Null until the first state arrives; otherwise the most recently queued state.
            /// </summary>
            public RadioState? Last => States.IsEmpty ? null : States.Last();

            /// <summary>
            /// Goes two private fields deep: the RadioPlayer's "player", then that object's own
            /// "player", cast to SimpleExoPlayer.
            /// </summary>
            public float Volume => ((Com.Google.Android.Exoplayer2.SimpleExoPlayer)Field(Field(Player, "player"), "player")).Volume;

            /// <summary>
            /// Posts the toggle and then waits until the latest recorded state equals the given
            /// one.
            /// </summary>
            public async Task Toggle(RadioState until)
            {
                OnMain(Player.Toggle);
                await Until(() => Last == until);
            }

            public void Dispose() => OnMain(Player.Dispose);
        }

        [Fact]
        public async Task LiveStateGoesLoadingPlayingStopped()
        {
            using var radio = new Radio(Stream128);
            await radio.Toggle(RadioState.Playing);
            await radio.Toggle(RadioState.Stopped);
            // Waits for the looper to drain, so no late state can follow Stopped before the exact
            // sequence is compared.
            Assert.True(Looper.MainLooper.WaitIdle(TimeSpan.FromSeconds(5)));
            Assert.Equal(new[] { RadioState.Loading, RadioState.Playing, RadioState.Stopped }, radio.States);
        }

        [Fact]
        public async Task BroadcastActionsReachThePlayer()
        {
            using var radio = new Radio(Stream128);
            // Broadcasts are sent only once the receiver field is set; one sent earlier would have
            // nothing to reach.
            await Until(() => Field(Field(radio.Player, "player"), "broadcastReceiver") != null);
            Platform.AppContext.SendBroadcast(new Intent("com.google.android.exoplayer.play"));
            await Until(() => radio.Last == RadioState.Playing);
            Platform.AppContext.SendBroadcast(new Intent("com.google.android.exoplayer.stop"));
            await Until(() => radio.Last == RadioState.Stopped);
        }

        [Fact]
        public async Task FocusLossStopsAndGainResumes()
        {
            using var radio = new Radio(Stream128);
            await radio.Toggle(RadioState.Playing);
            AudioManager.SimulateFocusChange(AudioFocus.Loss);
            await Until(() => radio.Last == RadioState.Stopped);
            AudioManager.SimulateFocusChange(AudioFocus.Gain);
            await Until(() => radio.Last == RadioState.Playing);
        }

        [Fact]
        public async Task TransientFocusLossAndGainRestoreTheVolume()
        {
            using var radio = new Radio(Stream128);
            await radio.Toggle(RadioState.Playing);
            // The expected volume is the music stream's volume from the AudioService. After Gain
            // the player must match it, after LossTransient it drops to 0.2, and the next Gain
            // restores it without leaving Playing.
            var volume = ((AudioManager)Platform.AppContext.GetSystemService(Context.AudioService)).GetStreamVolume(Android.Media.Stream.Music);
            AudioManager.SimulateFocusChange(AudioFocus.Gain);
            await Until(() => radio.Volume == volume);
            AudioManager.SimulateFocusChange(AudioFocus.LossTransient);
            await Until(() => radio.Volume == 0.2f);
            AudioManager.SimulateFocusChange(AudioFocus.Gain);
            await Until(() => radio.Volume == volume);
            Assert.Equal(RadioState.Playing, radio.Last);
        }

        [Fact]
        public async Task Premium401ToastsAtOnceWithoutHeadersAndAfterOneRetryWithThem()
        {
            var toasts = new ConcurrentQueue<string>();
            // Only screen lines that begin with the access-denied toast count; other output is
            // ignored.
            Action<string> onScreen = line => { if (line.StartsWith("[toast] Access Denied!")) toasts.Enqueue(line); };
            Screen.Written += onScreen;
            try
            {
                // Two runs: one with no extra headers, then one with a single wrong Basic header.
                foreach (var headers in new[] { new string[0], new[] { "Authorization: " + Basic("nobody", "wrong") } })
                {
                    using var radio = new Radio(Premium, headers);
                    toasts.Clear();
                    // Snapshot of the request count, so only this run's premium requests are
                    // counted below.
                    var before = Station.StreamRequests.Count;
                    OnMain(radio.Player.Toggle);
                    await Until(() => toasts.Count == 1);
                    // The extra wait gives any further retry time to reach the station before
                    // counting.
                    await Task.Delay(1200);
                    var tries = Station.StreamRequests.Skip(before).Where(r => r.Path == "/stream/premium").ToList();
                    // With no headers there is 1 request; with one header there are 2, meaning a
                    // single retry. Each request carries the header, or none when none was given.
                    Assert.Equal(headers.Length + 1, tries.Count);
                    Assert.All(tries, r => Assert.Equal(headers.Length == 0 ? null : Basic("nobody", "wrong"), r.Authorization));
                    Assert.Equal((1, RadioState.Stopped), (toasts.Count, radio.Last));
                }
            }
            finally
            {
                // Unsubscribing in finally keeps later tests' screen output out of this queue even
                // when an assertion throws.
                Screen.Written -= onScreen;
            }
        }

        [Fact]
        public async Task ExtraHeadersAreTrimmedAndReachTheStream()
        {
            Station.AddSubscriber("fan", "secret");
            // Passes a null entry and a header padded around its name, colon and value; the
            // station must still receive exactly the clean Basic value.
            using var radio = new Radio(Premium, null, "  Authorization :" + Basic("fan", "secret") + " ");
            var before = Station.StreamRequests.Count;
            await radio.Toggle(RadioState.Playing);
            // Single also proves the player made exactly one premium request in this run.
            Assert.Equal(Basic("fan", "secret"), Station.StreamRequests.Skip(before).Single(r => r.Path == "/stream/premium").Authorization);
        }

        [Fact]
        public async Task AuthenticateAsyncNeedsASubscriber()
        {
            var settings = new PlatformSettings();
            // "nobody" is never registered, so authentication fails; once fan/secret is added, the
            // same call succeeds.
            Assert.False(await settings.AuthenticateAsync(Premium, "nobody", "wrong"));
            Station.AddSubscriber("fan", "secret");
            Assert.True(await settings.AuthenticateAsync(Premium, "fan", "secret"));
        }

        [Fact]
        public async Task LoginDialogTakesTypedFieldsAndButton()
        {
            // The prompt needs a current activity. Init runs only when none is set, so it is not
            // repeated after other tests.
            if (Platform.CurrentActivity is null)
                Platform.Init(new Activity(), null);
            var settings = new PlatformSettings();
            // The typed lines answer two prompts in order. In the first, the empty line keeps the
            // prefilled "fan", "secret" replaces "old", and OK confirms. In the second, Cancel
            // yields (null, null) whatever was typed.
            foreach (var line in new[] { "", "secret", "OK", "someone", "", "Cancel" })
                Screen.Type(line);
            Assert.Equal(("fan", "secret"), await settings.DisplayPasswordPromptAsync("Premium", "fan", "old"));
            Assert.Equal(((string)null, (string)null), await settings.DisplayPasswordPromptAsync("Premium", "fan", "old"));
        }

        [Fact]
        public async Task PodcastForwardAndBackwardStayInsideTheEpisode()
        {
            var player = new MediaStreamPlayer();
            await player.SetSourceAsync("Backstage", new Uri(Episode));
            var media = (MediaPlayer)Field(player, "player");
            // The episode lasts 60000 ms, which bounds the seeks below.
            Assert.Equal(60000, media.Duration);

            // Backward at position 0 stays at 0, and four Forwards stop at 45000 instead of
            // passing the end. Three Backwards from there land on 15000.
            player.Backward();
            Assert.Equal(0, media.CurrentPosition);
            for (var i = 0; i < 4; i++)
                player.Forward();
            Assert.Equal(45000, media.CurrentPosition);
            for (var i = 0; i < 3; i++)
                player.Backward();
            Assert.Equal(15000, media.CurrentPosition);
        }

        [Fact]
        public async Task NotificationShowsTitleAndActionAndGoesOnUnbind()
        {
            // The podcast's notification (202) goes though the radio keeps the service bound.
            using var radio = new Radio(Stream128);
            var podcast = OnMain(() => new PodcastPlayer());
            // True only while notification 202 is posted with text "Backstage" and a single action
            // whose title is the given one.
            Func<string, bool> shows = action => NotificationManager.Posted.TryGetValue(202, out var n)
                && n.Text == "Backstage" && n.Actions.Single().Title == action;
            OnMain(podcast.ShowNotifiction);
            podcast.Open("Backstage", new Uri(Episode));

            // While playing, the only action is Pause; sending its intent switches the action to
            // Play.
            await Until(() => shows("Pause"));
            NotificationManager.Posted[202].Actions[0].ActionIntent.Send();
            await Until(() => shows("Play"));
            OnMain(podcast.CloseNotifiction);
            await Until(() => !NotificationManager.Posted.ContainsKey(202));
        }
    }
}
