/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from XAML compiled at build
 * time.
 */
using PriviTia.Controls.UI;
using PriviTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PodcastsView : ContentView
    {
        public PodcastsView()
        {
            // Builds the XAML-declared elements, which must exist before any code uses them.
            InitializeComponent();
        }
    }
}
