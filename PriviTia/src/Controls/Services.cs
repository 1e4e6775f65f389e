/*
 * Contracts the shared app uses to reach platform code: the Android head registers one instance of
 * each with DependencyService before the App is built, and the view models get them with
 * DependencyService.Get. Both players report a RadioState through StateChanged, and the view
 * models move every player event onto the main thread before setting bindable properties.
 */
using PriviTia.Controls.Events;
using PriviTia.Models;
using System;
using System.Threading.Tasks;

namespace PriviTia.Controls.Services
{
    /// <summary>
    /// What the platform head does for the shared app.
    /// </summary>
    public interface IPlatformSettings
    {
        event EventHandler<ExceptionHandlerEventArgs> UnhandledException;

        void Log(Exception ex);
        void ClickSound();
        Task<(string User, string Pass)> DisplayPasswordPromptAsync(string title, string user, string pass);
        Task<bool> AuthenticateAsync(string url, string user, string pass);
    }

    /// <summary>
    /// The live stream player.
    /// </summary>
    public interface IRadioPlayer
    {
        event Action<RadioState> StateChanged;

        /// <summary>
        /// MainViewModel passes the subscriber's Basic authorization header here as the only extra
        /// header, and only for a premium stream.
        /// </summary>
        void SetSource(Uri uri, params string[] extraHeaders);
        void UpdateNotification(string title, int kbps);
        void Toggle();
        void ShowNotifiction();
        void CloseNotifiction();
    }

    /// <summary>
    /// The podcast player.
    /// </summary>
    public interface IPodcastPlayer
    {
        /// <summary>
        /// PodcastsViewModel compares this with a podcast's title to choose between resuming the
        /// open podcast and opening a new one.
        /// </summary>
        string Title { get; }

        event Action<RadioState> StateChanged;
        event Action<PodcastProgressEventArgs> Progress;
        event Action Opened;
        event Action Closed;

        void Open(string title, Uri uri);
        void Play();
        void Pause();
        void Forward();
        void Backward();
        void Close();
        void ShowNotifiction();
        void CloseNotifiction();
        void UpdateNotification(double duration);
    }
}
