/*
 * A power toggle control in which pressing the inner button plays a click sound, releasing it runs
 * the bound Command if it can execute, and changes to the bindable Active flag switch between two
 * visual states. Releasing the button does not set Active, so whatever Command is bound must
 * change it.
 */
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviTia.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PowerButton : ContentView
    {
        const string PowerOffNormalState = "Normal";
        const string PowerOnNormalState = "ActiveNormal";

        public static readonly BindableProperty ActiveProperty =
            BindableProperty.Create(nameof(Active), typeof(bool), typeof(PowerButton));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(PowerButton));

        public PowerButton()
        {
            InitializeComponent();

            InternalButton.Pressed += OnInternalButtonPressed;
            InternalButton.Released += OnInternalButtonReleased;
        }

        public bool Active { get => (bool)GetValue(ActiveProperty); set => SetValue(ActiveProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // The cached active field drops notifications where Active did not really change, so
            // the visual state is only re-applied on a transition; because the field starts false,
            // an initial Active of false applies no state here.
            if (propertyName == nameof(Active) && active != Active)
            {
                active = Active;
                UpdateVisualState();
            }
        }

        bool active;

        void OnInternalButtonReleased(object sender, System.EventArgs e)
        {
            // Runs on release, not on press, with a null parameter; a null Command, or one
            // reporting false, is skipped.
            if (Command?.CanExecute(null) == true)
            {
                Command.Execute(null);
            }
        }

        void OnInternalButtonPressed(object sender, System.EventArgs e)
        {
            Global.ClickSound();
        }

        void UpdateVisualState()
        {
            if (Active)
            {
                VisualStateManager.GoToState(this, PowerOnNormalState);
            }
            else
            {
                VisualStateManager.GoToState(this, PowerOffNormalState);
            }
        }
    }
}
