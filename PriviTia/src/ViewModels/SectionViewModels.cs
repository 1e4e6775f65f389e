/*
 * Three section view models each bind a page to one web service. Each constructor passes its own
 * service and failure text to the base class's Start, which fills Items as results arrive. The
 * recent-tracks list adds only a Tracks alias. The tour list shares its selected item. The news
 * carousel tracks which item is shown and whether the first one is still awaited, updating both
 * when items arrive or the read fails.
 */
using PriviTia.Models;
using PriviTia.Properties;
using PriviTia.Services;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace PriviTia.ViewModels
{
    public sealed class RecentTracksViewModel : ServiceViewModel<Track>
    {
        public ObservableCollection<Track> Tracks => Items;

        public RecentTracksViewModel()
        {
            Start(new RecentTracksService(), Resources.FailRecentTracks);
        }
    }

    public sealed class TourDatesViewModel : SelectableViewModel<Tour>
    {
        public ICommand ShareCommand { get; }

        public TourDatesViewModel()
        {
            ShareCommand = new Command(() =>
            {
                // Item is typed as object and bound two-way, so the pattern match skips sharing
                // when nothing, or something other than a Tour, is selected.
                if (Item is Tour tour)
                    _ = ShareAsync(tour.Title, tour.Link);
            });

            Start(new TourDatesService(), Resources.FailTourDates);
        }
    }

    public sealed class HardNewsViewModel : ServiceViewModel<News>
    {
        public static readonly BindableProperty CurrentNewsProperty = BindableProperty.Create(nameof(CurrentNews), typeof(object), typeof(HardNewsViewModel), null, BindingMode.TwoWay);
        public static readonly BindableProperty IsBufferingProperty = BindableProperty.Create(nameof(IsBuffering), typeof(bool), typeof(HardNewsViewModel), true);

        public ObservableCollection<News> News => Items;

        /// <summary>The page the carousel shows.</summary>
        public object CurrentNews
        {
            get => GetValue(CurrentNewsProperty);
            set => SetValue(CurrentNewsProperty, value);
        }

        /// <summary>True until the first page has come.</summary>
        public bool IsBuffering
        {
            get => (bool)GetValue(IsBufferingProperty);
            set => SetValue(IsBufferingProperty, value);
        }

        public ICommand ShareCommand { get; }

        public HardNewsViewModel()
        {
            ShareCommand = new Command(() =>
            {
                if (CurrentNews is News news)
                    _ = ShareAsync(news.Title, news.Link);
            });

            Start(new HardNewsService(), Resources.FailHardNewsService);
        }

        protected override void OnReceived(News item)
        {
            base.OnReceived(item);
            // Only the first item received becomes the shown page, so later arrivals do not move
            // the carousel, and a page the view has already set is kept.
            CurrentNews ??= item;
            IsBuffering = false;
        }

        protected override void OnFailed()
        {
            base.OnFailed();
            // Without this, a read that fails before any item arrives would leave IsBuffering at
            // its default of true.
            IsBuffering = false;
        }
    }
}
