/*
 * Intercepts the Android back button on the main page: a handler decides whether the press is
 * consumed silently, otherwise the user is asked to confirm quitting.
 */
using System;
using PriviTia.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PriviTia.Controls.UI;

namespace PriviTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainView : ContentPage
    {
        public MainView()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // When Events.OnBackButton returns false, the press is swallowed with no prompt.
            if (!Events.OnBackButton())
                return true;
             
            // OnBackButtonPressed must return synchronously, so the awaited alert runs later on
            // the main thread.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                if (await Application.Current.MainPage.DisplayAlert(Properties.Resources.ApplicationTitle, Properties.Resources.AlertQuit, Properties.Resources.AlertOk, Properties.Resources.AlertCancel))
                {
                    // Confirming kills the whole process instead of popping a page.
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            });
            // Default back navigation is always cancelled, so only the kill above closes the app.
            return true;
        }
    }
}
