// Stand-in for CarouselView.FormsPlugin's CarouselViewControl (not served): Xamarin.Forms' own
// CarouselView with the plug-in's property names; SelectedItem follows the current item both ways.
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public enum IndicatorsPosition { Top, Bottom }

    public class CarouselViewControl : Xamarin.Forms.CarouselView
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem), typeof(object), typeof(CarouselViewControl), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselViewControl)b).CurrentItem = n);

        public CarouselViewControl()
        {
            CurrentItemChanged += (s, e) => SelectedItem = e.CurrentItem;
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public bool InfiniteScrolling { get => Loop; set => Loop = value; }
        public bool ShowArrows { get; set; }
        public bool ShowIndicators { get; set; }
        public Color CurrentPageIndicatorTintColor { get; set; }
        public Color IndicatorsTintColor { get; set; }
        public IndicatorsPosition HorizontalIndicatorsPosition { get; set; }
    }
}
