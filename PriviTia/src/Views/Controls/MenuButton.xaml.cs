/*
 * Wraps an internal button and label as a menu button. Pressing plays a click sound and moves the
 * view to the "Focused" visual state. Releasing returns it to "Normal" and then runs the bound
 * command if it can execute. The Caption property copies its text into the label through a change
 * callback.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviTia.Views.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MenuButton : ContentView
	{
		public MenuButton()
		{
			InitializeComponent();

			// Attached after InitializeComponent, because InternalButton exists only once the XAML
			// has loaded.
			InternalButton.Pressed += OnInternalButtonPressed;
			InternalButton.Released += OnInternalButtonReleased;
		}

		private void OnInternalButtonReleased(object sender, EventArgs e)
		{
			// The visual state is updated before the command runs, so the button looks unpressed
			// first.
			UpdateVisualState();

			// execute the command
			if (this.Command?.CanExecute(null) == true)
				this.Command.Execute(null);
		}

		private void OnInternalButtonPressed(object sender, EventArgs e)
		{
			Global.ClickSound();
			UpdateVisualState();
		}

		private void UpdateVisualState()
		{
			VisualStateManager.GoToState(this, this.InternalButton.IsPressed ? FocusedState : NormalState);
		}

		private const string NormalState = "Normal";
		private const string FocusedState = "Focused";


		public static readonly BindableProperty CaptionProperty = BindableProperty.Create(
			nameof(Caption), typeof(string), typeof(MenuButton), null, BindingMode.OneWay, null, CaptionPropertyChanged);
		public string Caption
		{
			get => (string)GetValue(CaptionProperty);
			set => SetValue(CaptionProperty, value);
		}


		public static readonly BindableProperty CommandProperty =
			BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(MenuButton));

		public ICommand Command
		{
			get => (ICommand)GetValue(CommandProperty);
			set => SetValue(CommandProperty, value);
		}

		private static void CaptionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			// A null new caption fails the string pattern, so the label keeps its previous text.
			if (bindable is MenuButton self && newValue is string caption)
			{
				self.InternalLabel.Text = caption;
			}
		}
	}
}
