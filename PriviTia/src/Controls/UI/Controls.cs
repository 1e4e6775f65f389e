using System.IO;
using System.Windows.Input;
using Xamarin.Forms;

namespace PriviTia.Controls.UI
{
    /// <summary>
    /// An image given as the bytes of a picture, filling its area.
    /// </summary>
    public class TiledImage : Image
    {
        public static new readonly BindableProperty SourceProperty = BindableProperty.Create(
            nameof(Source), typeof(byte[]), typeof(TiledImage), null,
            propertyChanged: (b, o, n) => ((Image)b).Source = n is byte[] bytes ? ImageSource.FromStream(() => new MemoryStream(bytes)) : null);

        public TiledImage()
        {
            Aspect = Aspect.Fill;
        }

        public new byte[] Source
        {
            get => (byte[])GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }
    }

    /// <summary>
    /// The place of the ads banner; the platform shows the banner of AdUnitId there.
    /// </summary>
    public class AdMobView : View
    {
        public static readonly BindableProperty AdUnitIdProperty = BindableProperty.Create(nameof(AdUnitId), typeof(string), typeof(AdMobView));

        public string AdUnitId
        {
            get => (string)GetValue(AdUnitIdProperty);
            set => SetValue(AdUnitIdProperty, value);
        }
    }

    /// <summary>
    /// A frame that clicks and runs its Command when tapped.
    /// </summary>
    public class FrameButton : Frame
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(FrameButton));

        public FrameButton()
        {
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnTapped) });
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        private void OnTapped()
        {
            Global.ClickSound();
            if (Command?.CanExecute(null) == true)
                Command.Execute(null);
        }
    }

    /// <summary>
    /// A panel that slides in over its parent while IsOpened and is hidden otherwise.
    /// </summary>
    public class SliderView : ContentView
    {
        public static readonly BindableProperty IsOpenedProperty = BindableProperty.Create(
            nameof(IsOpened), typeof(bool), typeof(SliderView), false,
            propertyChanged: (b, o, n) => ((SliderView)b).Slide((bool)n));

        public SliderView()
        {
            IsVisible = false;
        }

        public bool IsOpened
        {
            get => (bool)GetValue(IsOpenedProperty);
            set => SetValue(IsOpenedProperty, value);
        }

        private void Slide(bool opened)
        {
            IsVisible = opened;
            if (opened && Width > 0)
            {
                TranslationX = Width;
                this.TranslateTo(0, 0);
            }
        }
    }
}
