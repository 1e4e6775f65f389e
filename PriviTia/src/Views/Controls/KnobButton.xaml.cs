/*
 * Wraps an inner button and label as a reusable control whose Caption is copied into the label and
 * whose Command runs when the button is released. On press it calls Global.ClickSound, and on both
 * press and release it switches the visual state to match whether the button is pressed.
 */
using System;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviTia.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KnobButton : ContentView
    {
        public static readonly BindableProperty CaptionProperty = BindableProperty.Create(
            "Caption",
            typeof(string),
            typeof(KnobButton),
            null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: CaptionPropertyChanged);

        /// <summary>
        /// Has no change callback, so the current Command is read again on each release.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            "Command",
            typeof(ICommand),
            typeof(KnobButton),
            null,
            defaultBindingMode: BindingMode.TwoWay);

        private const string NormalState = "Normal";
        private const string FocusedState = "Focused";

        public string Caption
        {
            get => (string)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public KnobButton()
        {
            // The handlers below are attached only after this call, because InternalButton exists
            // only once the XAML has been loaded.
            InitializeComponent();

            // Добавляем обработчик для нажатия
            InternalButton.Pressed += OnInternalButtonPressed;
            // Добавляем обработчик для отпускания
            InternalButton.Released += OnInternalButtonReleased;
        }

        private void OnInternalButtonReleased(object sender, EventArgs e)
        {
            UpdateVisualState();
            // Вызов CLICK
            if (Command?.CanExecute(null) == true)
                Command.Execute(null);
        }

        private void OnInternalButtonPressed(object sender, EventArgs e)
        {
            Global.ClickSound();
            UpdateVisualState();
        }

        private void UpdateVisualState()
        {
            // IsPressed true gives "Focused" and false gives "Normal". These names must match the
            // visual states defined for this view.
            VisualStateManager.GoToState(this, InternalButton.IsPressed ? FocusedState : NormalState);
        }

        private static void CaptionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is KnobButton button)
            {
                // A null Caption is not a string, so the label keeps its previous text rather than
                // being cleared.
                if (newValue is string caption)
                {
                    button.InternalLabel.Text = caption;
                }
            }
        }
    }
}
