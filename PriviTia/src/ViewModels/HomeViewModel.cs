/*
 * Holds the current stream title as a bindable Source, read from Settings at construction and then
 * updated whenever the shared source-changed event fires.
 */
using Xamarin.Forms;
using PriviTia.Models;
using PriviTia.Properties;

namespace PriviTia.ViewModels
{
    public sealed class HomeViewModel : BindableObject
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(string), typeof(HomeViewModel));

        public string Source {
            get => (string)GetValue(SourceProperty);
            // Private setter, so only this class changes Source and bindings can only read it.
            private set => SetValue(SourceProperty, value);
        }

        public HomeViewModel()
        {
            Source = Settings.Source.Title;

            Events.SourceChanged += OnSourceChanged;
        }

        void OnSourceChanged(RadioStream source) => Source = source.Title;
    }
}
