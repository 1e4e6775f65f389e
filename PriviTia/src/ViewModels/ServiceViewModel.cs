/*
 * Base view models connect a page section to an HttpClientService. Start subscribes to the
 * service's Received, Completed and Failed events, sets IsLoading and starts the download without
 * awaiting it. Changes to Items and to bindable state are posted to the main thread, and
 * subclasses extend the default handling by overriding OnReceived and OnFailed. The selectable
 * variant adds a two-way Item whose changes keep IsSelected in step, plus a command that clears
 * it.
 */
using PriviTia.Controls;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PriviTia.ViewModels
{
    /// <summary>
    /// A section that lists what one web service reports.
    /// </summary>
    public abstract class ServiceViewModel<T> : BindableObject
    {
        public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create(nameof(IsLoading), typeof(bool), typeof(ServiceViewModel<T>));

        public ObservableCollection<T> Items { get; } = new ObservableCollection<T>();

        public bool IsLoading
        {
            get => (bool)GetValue(IsLoadingProperty);
            set => SetValue(IsLoadingProperty, value);
        }

        public ICommand BackToHomeCommand { get; } = new Command(() => Events.OnBackToHomeAsync());

        /// <summary>
        /// Reads the service: items are added on the main thread, and a failure is logged and
        /// shown with its text.
        /// </summary>
        protected void Start(HttpClientService<T> service, string failure)
        {
            service.Received += item => MainThread.BeginInvokeOnMainThread(() => OnReceived(item));
            service.Completed += () => MainThread.BeginInvokeOnMainThread(() => IsLoading = false);
            service.Failed += e =>
            {
                // Logging and the alert run on whichever thread raised Failed; only the state
                // change in OnFailed is posted to the main thread.
                Global.UnhandledException(e, true);
                MainThread.BeginInvokeOnMainThread(OnFailed);
                Global.DisplayAlert(failure);
            };

            // Set before the download begins; Completed or a failure turns it off again.
            IsLoading = true;
            _ = service.DownloadAsync();
        }

        /// <summary>
        /// Runs on the main thread because Start posts it there; overrides must call base or the
        /// item never reaches Items.
        /// </summary>
        protected virtual void OnReceived(T item) => Items.Add(item);

        protected virtual void OnFailed() => IsLoading = false;

        /// <summary>
        /// The link may be null; the request then carries no Uri, and the title also serves as the
        /// shared text.
        /// </summary>
        protected static Task ShareAsync(string title, Uri link) =>
            Share.RequestAsync(new ShareTextRequest { Title = title, Text = title, Uri = link?.ToString() });
    }

    /// <summary>
    /// A list whose selected item opens in a slider.
    /// </summary>
    public abstract class SelectableViewModel<T> : ServiceViewModel<T>
    {
        public static readonly BindableProperty ItemProperty = BindableProperty.Create(
            nameof(Item), typeof(object), typeof(SelectableViewModel<T>), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SelectableViewModel<T>)b).IsSelected = n != null);
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(SelectableViewModel<T>));

        public object Item
        {
            get => GetValue(ItemProperty);
            set => SetValue(ItemProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            private set => SetValue(IsSelectedProperty, value);
        }

        public ICommand CloseCommand { get; }

        protected SelectableViewModel()
        {
            CloseCommand = new Command(() => Item = null);
        }
    }
}
