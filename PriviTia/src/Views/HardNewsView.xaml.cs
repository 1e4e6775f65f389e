/*
 * Hosts a web view whose navigation handler sends web links to the device's browser instead of
 * loading them inside the view.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HardNewsView : ContentView
    {
        public HardNewsView()
        {
            InitializeComponent();
        }

        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // The prefix matches both http and https URLs; any other scheme still loads inside the
            // web view.
            if (e.Url.StartsWith("http"))
            {

                e.Cancel = true;
                Browser.OpenAsync(e.Url);

            }

        }
    }
}
