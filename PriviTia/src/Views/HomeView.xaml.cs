/*
 * Code-behind for a Xamarin.Forms view whose XAML layout is compiled at build time.
 */
using PriviTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : ContentView
    {
        public HomeView()
        {
            // Creates the elements declared in the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
