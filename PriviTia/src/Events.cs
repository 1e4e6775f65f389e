/*
 * Static events carry app-wide signals; each On method raises its event, and raising one with no
 * subscribers does nothing.
 */
using PriviTia.Models;
using System;
using System.Threading.Tasks;

namespace PriviTia
{
    public static class Events
    {
        public static event Func<bool> BackButton;
        public static event Action BackToHome;

        public static event Action<RadioStream> SourceChanged;
        public static event Action<string> AuthenticationChanged;

        /// <summary>
        /// With no handler this returns true; with several handlers, only the last handler's return
        /// value counts.
        /// </summary>
        public static bool OnBackButton() => BackButton?.Invoke() ?? true;

        public static Task OnBackToHomeAsync() => Task.Run(() => BackToHome?.Invoke());

        public static void OnSourceChanged(RadioStream source) => SourceChanged?.Invoke(source);

        public static void OnAuthenticationChanged(string authentication) => AuthenticationChanged?.Invoke(authentication);
    }
}
