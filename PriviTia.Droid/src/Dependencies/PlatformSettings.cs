/*
 * Android side of the platform settings. It forwards unhandled managed exceptions and explicit
 * logs to FirebaseLogger, plays the system click sound, hands the password prompt to Dialogs, and
 * checks credentials against a URL with HTTP Basic authentication. The exception hook is attached
 * in the constructor, so it is active from construction on.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

using Java.Net;

using Android.Media;
using Android.Runtime;

using Xamarin.Essentials;

using PriviTia.Controls.Services;
using PriviTia.Controls.Events;
using PriviTia.Droid.Controls;

namespace PriviTia.Droid.Dependencies
{
    public class PlatformSettings : IPlatformSettings
    {
        public event EventHandler<ExceptionHandlerEventArgs> UnhandledException;

        public PlatformSettings()
        {
            AndroidEnvironment.UnhandledExceptionRaiser += OnUnhandledException;
        }

        /// <summary>
        /// The error is logged first, then subscribers decide: whatever Handled value they set is
        /// copied back, so a subscriber can keep the exception from ending the process.
        /// </summary>
        private void OnUnhandledException(object sender, RaiseThrowableEventArgs e)
        {
            FirebaseLogger.SendError(e.Exception);

            ExceptionHandlerEventArgs ex = new ExceptionHandlerEventArgs(e.Exception);
            UnhandledException?.Invoke(sender, ex);
            
            e.Handled = ex.Handled;
        }

        public void Log(Exception ex)
        {
            FirebaseLogger.SendError(ex);
        }

        public void ClickSound()
        {
            if (Platform.AppContext.GetSystemService(Android.Content.Context.AudioService) is AudioManager audioManager)
            {
                audioManager.PlaySoundEffect(SoundEffect.Click);
            }
        }

        public Task<(string User, string Pass)> DisplayPasswordPromptAsync(string title, string user, string pass)
        {
            return Dialogs.DisplayPasswordPromptAsync(title, user, pass);
        }

        public Task<bool> AuthenticateAsync(string url, string user, string pass)
        {
            return Task.Run(() =>
            {
                // Example: user "a" and pass "b" are joined as "a:b", then UTF-8 encoded and
                // base64 encoded for the Basic header.
                string authText = Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Join(':', user, pass)));

                using HttpURLConnection connection = new URL(url).OpenConnection() as HttpURLConnection;

                connection.SetRequestProperty("Authorization", "Basic " + authText);
                try
                {
                    // Any status other than 401 counts as success; connection errors escape as a
                    // faulted task.
                    return connection.ResponseCode != 401;
                }
                finally
                {
                    connection.Disconnect();
                }
            });
        }
    }
}
