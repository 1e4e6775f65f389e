/*
 * Code-behind for a content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TourDatesView : ContentView
    {
        public TourDatesView()
        {
            // Controls declared in the XAML exist only after this call.
            InitializeComponent();
        }
    }
}
