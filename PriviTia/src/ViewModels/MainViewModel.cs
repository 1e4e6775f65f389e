/*
 * Backs the main page. View holds the section that is shown: each command swaps in a new section
 * view, while Home is a single instance kept for the page's whole life. The constructor wires up
 * the app-wide Events and the radio player, sets the radio source from Settings, and starts
 * NowPlayingService, whose songs update both NowPlayingSong and the radio notification. Player and
 * service callbacks are sent to the main thread because they set bindable properties.
 */
using PriviTia.Controls.Services;
using PriviTia.Models;
using PriviTia.Properties;
using PriviTia.Services;
using PriviTia.Views;
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PriviTia.ViewModels
{
    /// <summary>
    /// The main page: the section shown, the live radio, the now-playing line and the menu.
    /// </summary>
    public sealed class MainViewModel : BindableObject
    {
        public static readonly BindableProperty ViewProperty = BindableProperty.Create(nameof(View), typeof(View), typeof(MainViewModel));
        public static readonly BindableProperty IsRadioActiveProperty = BindableProperty.Create(nameof(IsRadioActive), typeof(bool), typeof(MainViewModel));
        public static readonly BindableProperty IsBufferingProperty = BindableProperty.Create(nameof(IsBuffering), typeof(bool), typeof(MainViewModel));
        public static readonly BindableProperty NowPlayingSongProperty = BindableProperty.Create(nameof(NowPlayingSong), typeof(string), typeof(MainViewModel));

        private readonly IRadioPlayer radio = DependencyService.Get<IRadioPlayer>();
        private readonly NowPlayingService nowPlaying = new NowPlayingService();
        /// <summary>
        /// Kept so that going back shows the same Home view, and so that OnBackButton can tell Home
        /// from any other section by reference.
        /// </summary>
        private readonly HomeView home = new HomeView();

        public View View { get => (View)GetValue(ViewProperty); private set => SetValue(ViewProperty, value); }
        public bool IsRadioActive { get => (bool)GetValue(IsRadioActiveProperty); private set => SetValue(IsRadioActiveProperty, value); }
        public bool IsBuffering { get => (bool)GetValue(IsBufferingProperty); private set => SetValue(IsBufferingProperty, value); }
        public string NowPlayingSong { get => (string)GetValue(NowPlayingSongProperty); private set => SetValue(NowPlayingSongProperty, value); }
        public string AdUnitId { get; } = Settings.GetAdMobId();

        public ICommand PowerCommand { get; }
        public ICommand TracksCommand { get; }
        public ICommand NewsCommand { get; }
        public ICommand ToursCommand { get; }
        public ICommand PodcastCommand { get; }
        public ICommand MenuCommand { get; }

        public MainViewModel()
        {
            View = home;

            PowerCommand = new Command(() => radio.Toggle());
            // Each tap creates a new view instance for the section.
            TracksCommand = new Command(() => View = new RecentTracksView());
            NewsCommand = new Command(() => View = new HardNewsView());
            ToursCommand = new Command(() => View = new TourDatesView());
            PodcastCommand = new Command(() => View = new PodcastsView());
            MenuCommand = new Command(ShowMenu);

            Events.BackToHome += () => MainThread.BeginInvokeOnMainThread(() => View = home);
            Events.BackButton += OnBackButton;
            // A new stream keeps the stored login, and a new login keeps the stored stream; either
            // way, SetSource decides whether the header is used.
            Events.SourceChanged += source => SetSource(source, Settings.GetBasicAuthorizationHeader());
            Events.AuthenticationChanged += authorization => SetSource(Settings.Source, authorization);

            // Loading counts as active, so only Stopped clears IsRadioActive; IsBuffering is true
            // only while the player is Loading.
            radio.StateChanged += state => MainThread.BeginInvokeOnMainThread(() =>
            {
                IsRadioActive = state != RadioState.Stopped;
                IsBuffering = state == RadioState.Loading;
            });
            // Called after StateChanged is subscribed, so any state the player reports for this
            // source reaches the page.
            SetSource(Settings.Source, Settings.GetBasicAuthorizationHeader());

            nowPlaying.Received += song => MainThread.BeginInvokeOnMainThread(() =>
            {
                NowPlayingSong = song;
                // Settings.Source is read for each song, so the notification shows the bitrate of
                // the stream selected at that moment.
                radio.UpdateNotification(song, Settings.Source.Kbps);
            });
            nowPlaying.Start();
        }

        /// <summary>
        /// A section goes Home and consumes the press; Home lets the page ask to quit.
        /// </summary>
        private bool OnBackButton()
        {
            // Compared by reference with the kept Home instance, so true is returned only while
            // Home itself is shown.
            if (View == home)
                return true;

            View = home;
            return false;
        }

        /// <summary>
        /// The premium stream is read with the subscriber's login.
        /// </summary>
        private void SetSource(RadioStream source, string authorization)
        {
            // Every other case opens the stream with no extra header, including a premium stream
            // when no login is stored.
            if (source.IsPremium && authorization != null)
                radio.SetSource(source.Url, authorization);
            else
                radio.SetSource(source.Url);
        }

        private async void ShowMenu()
        {
            // Settings is placed first in the sheet, above the captions from
            // MenuCollection.Captions.
            var choice = await Global.DisplayActionSheet(Resources.AlertMenuTitle, null, MenuCollection.Captions.Prepend(Resources.AlertSettings));
            if (choice == Resources.AlertSettings)
            {
                View = new SettingsView();
                return;
            }

            // Any other choice is looked up by its caption in MenuCollection.Url; a null address
            // opens nothing.
            var url = MenuCollection.Url[choice];
            if (url != null)
                await Browser.OpenAsync(url);
        }
    }
}
