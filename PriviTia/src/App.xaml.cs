/*
 * Sets up the Xamarin.Forms app: sends process-wide unhandled exceptions and unobserved task
 * exceptions to Global.UnhandledException, then loads the XAML and shows MainView as the root
 * page.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PriviTia.Views;
using System.Threading.Tasks;

namespace PriviTia
{
    public partial class App : Application
    {
        public App()
        {
            // Both handlers are attached before any page is built.
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;

            try
            {
                InitializeComponent();

                MainPage = new MainView();
            }
            catch (Exception e)
            {
                // Throws whatever Global.UnhandledException returns, so a failed startup still
                // fails instead of running without a main page.
                throw Global.UnhandledException(e, false);
            }

        }

        void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Global.UnhandledException(e.Exception, false);
        }

        void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is an object, so the as cast passes null when it is not an
            // Exception.
            Global.UnhandledException(e.ExceptionObject as Exception, false);
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
