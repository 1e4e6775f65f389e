/*
 * Code-behind for a XAML content view compiled at build time, which only loads its markup.
 */
using PriviTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecentTracksView : ContentView
    {
        public RecentTracksView()
        {
            // Builds the XAML-declared controls; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
