/*
 * Holds the settings page state. The chosen stream and the stored username are copied from
 * Settings when the view model is created, and two commands change them. Choosing a stream shows
 * an action sheet of all source titles and keeps the pick only if it needs no login or a login has
 * already succeeded. Logging in prompts for credentials and checks them against the premium
 * stream's URL. On success it saves them and raises an event carrying the new authorization
 * header.
 */
using PriviTia.Models;
using PriviTia.Properties;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace PriviTia.ViewModels
{
    /// <summary>
    /// The stream quality and the premium login.
    /// </summary>
    public sealed class SettingsViewModel : BindableObject
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(RadioStream), typeof(SettingsViewModel));
        public static readonly BindableProperty UsernameProperty = BindableProperty.Create(nameof(Username), typeof(string), typeof(SettingsViewModel));

        public RadioStream Source { get => (RadioStream)GetValue(SourceProperty); private set => SetValue(SourceProperty, value); }
        public string Username { get => (string)GetValue(UsernameProperty); private set => SetValue(UsernameProperty, value); }

        public ICommand SourceCommand { get; }
        public ICommand UsernameCommand { get; }
        public ICommand BackToHomeCommand { get; } = new Command(() => Events.OnBackToHomeAsync());

        public SettingsViewModel()
        {
            Source = Settings.Source;
            Username = Settings.Username;

            SourceCommand = new Command(ChooseSource);
            UsernameCommand = new Command(Login);
        }

        /// <summary>
        /// Stores the chosen quality; the premium stream needs a login first.
        /// </summary>
        private async void ChooseSource()
        {
            var sources = RadioStreamCollection.Sources.Values;
            // Sources are matched by title, so when two share a title the first wins; a choice
            // that matches none leaves everything unchanged.
            var choice = await Global.DisplayActionSheet(Resources.SettingsAudioSource, null, sources.Select(s => s.Title));
            var source = sources.FirstOrDefault(s => s.Title == choice);
            if (source is null)
                return;

            // This checks the stored flag rather than logging in afresh, so a premium source is
            // refused until Login has succeeded.
            if (source.IsPremium && !Settings.IsAuthenticated)
            {
                Global.DisplayAlert(Resources.SettingsNotAuthenticated);
                return;
            }

            // Settings stores only the quality, not the source object shown here.
            Settings.Quality = source.Quality;
            Source = source;
            Events.OnSourceChanged(source);
        }

        /// <summary>
        /// Checks the login against the premium stream and stores it when it has a subscription.
        /// </summary>
        private async void Login()
        {
            var (user, pass) = await Global.DisplayPasswordPromptAsync(Resources.SettingsPremiumTitle, Settings.Username, Settings.Password);
            // The prompt is pre-filled with the stored credentials; a null user ends the login
            // with nothing changed.
            if (user is null)
                return;

            // First throws if no source is premium, so Sources must contain one.
            var premium = RadioStreamCollection.Sources.Values.First(s => s.IsPremium);
            if (!await Global.AuthenticateAsync(premium.Url.ToString(), user, pass))
            {
                Global.DisplayAlert(Resources.SettingsPremiumDenied);
                return;
            }

            // Credentials are stored only after the server accepts them, so a denied attempt keeps
            // the old credentials and the old flag.
            Settings.Username = user;
            Settings.Password = pass;
            Settings.IsAuthenticated = true;
            Username = user;
            Events.OnAuthenticationChanged(Settings.GetBasicAuthorizationHeader());
        }
    }
}
