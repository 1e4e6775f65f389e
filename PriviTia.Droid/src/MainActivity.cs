using Android.App;
using Android.Content.PM;
using Android.OS;

using Xamarin.Forms;

using PriviTia.Controls.Services;
using PriviTia.Droid.Controls;
using PriviTia.Droid.Dependencies;

namespace PriviTia.Droid
{
    /// <summary>
    /// The launcher activity and the target of a tap on the players' notifications.
    /// </summary>
    [Activity(Label = "PriviTia", Icon = "@drawable/appicon", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            global::Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            FirebaseLogger.Initialize();

            // The shared app reads these while it is built, so they are registered first; each is
            // one instance for the whole app.
            DependencyService.RegisterSingleton<IPlatformSettings>(new PlatformSettings());
            DependencyService.RegisterSingleton<IRadioPlayer>(new RadioPlayer());
            DependencyService.RegisterSingleton<IPodcastPlayer>(new PodcastPlayer());

            LoadApplication(new App());
        }
    }
}
