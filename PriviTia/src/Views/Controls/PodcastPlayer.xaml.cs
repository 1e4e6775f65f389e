/*
 * Frame-based control whose visual content comes from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviTia.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PodcastPlayer : Frame
    {
        public PodcastPlayer()
        {
            InitializeComponent();
        }
    }
}
