/*
 * Static helpers wrap a platform service, fetched once from the Xamarin DependencyService, and the
 * main page's dialogs. The static constructor routes the service's unhandled exceptions into
 * UnhandledException, which logs them.
 */
using PriviTia.Controls.Events;
using PriviTia.Controls.Services;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PriviTia
{
    internal static class Global
    {
        static readonly IPlatformSettings service;

        static Global()
        {
            service = DependencyService.Get<IPlatformSettings>();
            service.UnhandledException += OnServiceUnhandledException;
        }

        private static void OnServiceUnhandledException(object sender, ExceptionHandlerEventArgs e)
        {
            UnhandledException(e.Exception);
            // The exception is marked handled after it has been logged, and possibly shown.
            e.Handled = true;
        }

        /// <summary>
        /// If the service is null, ?. yields null here instead of a Task.
        /// </summary>
        public static Task<bool> AuthenticateAsync(string url, string user, string pass) => service?.AuthenticateAsync(url, user, pass);

        public static void ClickSound() => service?.ClickSound();

        /// <summary>
        /// Posted to the main thread so background code can call it; it returns before the alert
        /// appears.
        /// </summary>
        public static void DisplayAlert(string message) => MainThread.BeginInvokeOnMainThread(() => Application.Current.MainPage?.DisplayAlert(Properties.Resources.ApplicationTitle, message, Properties.Resources.AlertOk));

        public static Task<string> DisplayActionSheet(string title, string destruction, System.Collections.Generic.IEnumerable<string> buttons) => Application.Current.MainPage?.DisplayActionSheet(title, Properties.Resources.AlertCancel, destruction, buttons.ToArray());

        public static Task<(string login, string password)> DisplayPasswordPromptAsync(string title, string user, string pass) => service?.DisplayPasswordPromptAsync(title, user, pass);

        public static Exception UnhandledException(Exception ex, bool handled = false)
        {
            if (ex == null)
                return ex;

            // Walks InnerException to the innermost cause, which is then logged, shown and
            // returned.
            while (ex.InnerException != null)
                ex = ex.InnerException;

            service?.Log(ex);

            // An alert appears only while a debugger is attached and the caller has not passed
            // handled = true.
            if (!handled && Debugger.IsAttached)
                DisplayAlert(ex.Message);

            return ex;
        }
    }
}
