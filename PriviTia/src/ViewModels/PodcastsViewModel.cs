/*
 * Two view models share the one IPodcastPlayer that DependencyService returns. PodcastsViewModel
 * backs the podcasts list and drives the player for the selected Item. PodcastsPlayerViewModel
 * backs the mini player on Home. Both subscribe to the player's StateChanged and Progress events,
 * so a change updates both pages; only the mini player reacts to Opened and Closed, by setting
 * IsOpen and showing or closing the notification. Every player event is moved to the main thread
 * before any bindable property is set.
 */
using PriviTia.Controls.Events;
using PriviTia.Controls.Services;
using PriviTia.Models;
using PriviTia.Properties;
using PriviTia.Services;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PriviTia.ViewModels
{
    /// <summary>
    /// The podcasts list, and the player of the selected podcast.
    /// </summary>
    public sealed class PodcastsViewModel : SelectableViewModel<Podcast>
    {
        public static readonly BindableProperty IsPreparingProperty = BindableProperty.Create(nameof(IsPreparing), typeof(bool), typeof(PodcastsViewModel));
        public static readonly BindableProperty IsPlayingProperty = BindableProperty.Create(nameof(IsPlaying), typeof(bool), typeof(PodcastsViewModel));
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(PodcastProgressEventArgs), typeof(PodcastsViewModel));

        /// <summary>
        /// This is the same instance the mini player's view model gets, since the platform head
        /// registers it once.
        /// </summary>
        private readonly IPodcastPlayer player = DependencyService.Get<IPodcastPlayer>();

        public bool IsPreparing
        {
            get => (bool)GetValue(IsPreparingProperty);
            private set => SetValue(IsPreparingProperty, value);
        }

        public bool IsPlaying
        {
            get => (bool)GetValue(IsPlayingProperty);
            private set => SetValue(IsPlayingProperty, value);
        }

        public PodcastProgressEventArgs Progress
        {
            get => (PodcastProgressEventArgs)GetValue(ProgressProperty);
            private set => SetValue(ProgressProperty, value);
        }

        public ICommand ShareCommand { get; }
        public ICommand PlayCommand { get; }
        public ICommand PauseCommand { get; }
        public ICommand ForwardCommand { get; }
        public ICommand BackwardCommand { get; }
        public ICommand MinimizeCommand { get; }

        public PodcastsViewModel()
        {
            ShareCommand = new Command(() =>
            {
                // Does nothing while no podcast is selected; ShareAsync is not awaited, so the
                // command returns at once.
                if (Item is Podcast podcast)
                    _ = ShareAsync(podcast.Title, podcast.Source);
            });
            PlayCommand = new Command(Play);
            PauseCommand = new Command(() => player.Pause());
            ForwardCommand = new Command(() => player.Forward());
            BackwardCommand = new Command(() => player.Backward());
            // Goes back to Home through Events without calling Close, so the podcast stays open in
            // the player.
            MinimizeCommand = new Command(() => Events.OnBackToHomeAsync());

            player.StateChanged += state => MainThread.BeginInvokeOnMainThread(() =>
            {
                // Loading shows as preparing, and Stopped clears both flags.
                IsPlaying = state == RadioState.Playing;
                IsPreparing = state == RadioState.Loading;
            });
            // The whole args object is stored, so Progress carries Current, Duration and the
            // fraction from 0 to 1 together.
            player.Progress += progress => MainThread.BeginInvokeOnMainThread(() => Progress = progress);

            // Starts the list with a PodcastsService and passes Resources.FailPodcasts as its
            // failure message.
            Start(new PodcastsService(), Resources.FailPodcasts);
        }

        /// <summary>
        /// Resumes the open podcast, or opens the selected one.
        /// </summary>
        private void Play()
        {
            if (!(Item is Podcast podcast))
                return;

            // The title identifies the open podcast. For example, after pausing podcast A,
            // pressing Play on A calls Play on the player, while pressing Play on B opens B.
            if (player.Title == podcast.Title)
            {
                player.Play();
                return;
            }

            // Set at once, before the player reports Loading, so the page shows it is preparing as
            // soon as Open is called; the next StateChanged then overwrites it.
            IsPreparing = true;
            player.Open(podcast.Title, podcast.Source);
        }
    }

    /// <summary>
    /// The mini player on Home, open while a podcast is.
    /// </summary>
    public sealed class PodcastsPlayerViewModel : BindableObject
    {
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(PodcastsPlayerViewModel));
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(PodcastsPlayerViewModel));
        public static readonly BindableProperty IsPreparingProperty = BindableProperty.Create(nameof(IsPreparing), typeof(bool), typeof(PodcastsPlayerViewModel));
        public static readonly BindableProperty IsPlayingProperty = BindableProperty.Create(nameof(IsPlaying), typeof(bool), typeof(PodcastsPlayerViewModel));
        public static readonly BindableProperty CurrentProperty = BindableProperty.Create(nameof(Current), typeof(System.TimeSpan), typeof(PodcastsPlayerViewModel));
        public static readonly BindableProperty DurationProperty = BindableProperty.Create(nameof(Duration), typeof(System.TimeSpan), typeof(PodcastsPlayerViewModel));
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(double), typeof(PodcastsPlayerViewModel));

        private readonly IPodcastPlayer player = DependencyService.Get<IPodcastPlayer>();

        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); private set => SetValue(IsOpenProperty, value); }
        public string Title { get => (string)GetValue(TitleProperty); private set => SetValue(TitleProperty, value); }
        public bool IsPreparing { get => (bool)GetValue(IsPreparingProperty); private set => SetValue(IsPreparingProperty, value); }
        public bool IsPlaying { get => (bool)GetValue(IsPlayingProperty); private set => SetValue(IsPlayingProperty, value); }
        public System.TimeSpan Current { get => (System.TimeSpan)GetValue(CurrentProperty); private set => SetValue(CurrentProperty, value); }
        public System.TimeSpan Duration { get => (System.TimeSpan)GetValue(DurationProperty); private set => SetValue(DurationProperty, value); }
        public double Progress { get => (double)GetValue(ProgressProperty); private set => SetValue(ProgressProperty, value); }

        public ICommand PlayCommand { get; }
        public ICommand PauseCommand { get; }
        public ICommand ForwardCommand { get; }
        public ICommand BackwardCommand { get; }
        public ICommand CloseCommand { get; }

        public PodcastsPlayerViewModel()
        {
            // Unlike the list's Play, this only resumes the open podcast; opening a podcast
            // happens from the podcasts list.
            PlayCommand = new Command(() => player.Play());
            PauseCommand = new Command(() => player.Pause());
            ForwardCommand = new Command(() => player.Forward());
            BackwardCommand = new Command(() => player.Backward());
            // The player's Closed event that follows clears IsOpen and closes the notification.
            CloseCommand = new Command(() => player.Close());

            // IsOpen becomes true only here and false only on Closed; the title is read from the
            // player when it reports Opened.
            player.Opened += () => MainThread.BeginInvokeOnMainThread(() =>
            {
                player.ShowNotifiction();
                Title = player.Title;
                IsOpen = true;
            });
            player.Closed += () => MainThread.BeginInvokeOnMainThread(() =>
            {
                IsOpen = false;
                player.CloseNotifiction();
            });
            player.StateChanged += state => MainThread.BeginInvokeOnMainThread(() =>
            {
                IsPlaying = state == RadioState.Playing;
                IsPreparing = state == RadioState.Loading;
            });
            // The args are split into plain values. Progress is the played fraction: for example,
            // 30000 ms of 120000 ms gives 0.25, and it stays 0 while Duration is zero.
            player.Progress += progress => MainThread.BeginInvokeOnMainThread(() =>
            {
                Current = progress.Current;
                Duration = progress.Duration;
                Progress = progress.Progress;
            });
        }
    }
}
