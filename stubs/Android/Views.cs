// Stand-in for Android's views, widgets and dialogs (Android.Views, .Widget, .Text, .Webkit,
// Android.App.AlertDialog), with Android.Graphics' bitmap and color: the screen is standard
// output (Screen.Write) and the keyboard is Screen.ReadLineAsync. A toast prints "[toast] text";
// an alert dialog prints its title, texts, fields and buttons, then takes one typed line per
// field (an empty line keeps the field's text) and one naming the button to press.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context) { }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public bool RequestFocus() => true;

        public bool PostDelayed(Action action, long delayMillis)
        {
            Looper.MainLooper.Post(action, delayMillis);
            return true;
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        /// <summary>
        /// The child's parent and layout are not set, and Android throws when a child that already
        /// has a parent is added again.
        /// </summary>
        public void AddView(View child) => children.Add(child);

        internal IEnumerable<View> Descendants() =>
            children.SelectMany(child => child is ViewGroup group ? group.Descendants().Prepend(child) : new[] { child });

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;

            public LayoutParams(int width, int height) { }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ShowFlags { Implicit = 1 }

    /// <summary>The soft keyboard is the device's standard input, always open.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        internal static readonly InputMethodManager Instance = new InputMethodManager();

        public bool ShowSoftInput(View view, ShowFlags flags) => true;
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes { ClassText = 1, TextVariationPassword = 128 }
}

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public enum ToastLength { Short = 0, Long = 1 }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public Orientation Orientation { get; set; }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }

        public string Text { get; set; } = string.Empty;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }

        public InputTypes InputType { get; set; }
    }

    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text) => this.text = text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        /// <summary>
        /// The duration is ignored and the text is written at once, while Android queues toasts and
        /// shows each for its length.
        /// </summary>
        public void Show() => Screen.Write("[toast] " + text);
    }
}

namespace Android.App
{
    public class AlertDialog : Java.Lang.Object
    {
        readonly Builder builder;

        AlertDialog(Builder builder) => this.builder = builder;

        public class Builder
        {
            internal View View;
            internal string Title;
            internal readonly List<(string Text, int Which, EventHandler<DialogClickEventArgs> Handler)> Buttons = new List<(string, int, EventHandler<DialogClickEventArgs>)>();

            public Builder(Context context) { }

            public Builder SetView(View view)
            {
                View = view;
                return this;
            }

            public Builder SetTitle(string title)
            {
                Title = title;
                return this;
            }

            /// <summary>Always answered by a button: there is no back key on standard input.</summary>
            public Builder SetCancelable(bool cancelable) => this;

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                // Each call adds a button, so calling it twice gives two negative buttons, whereas
                // Android keeps one negative and one positive, the later call replacing the
                // earlier.
                Buttons.Insert(0, (text, -2, handler));
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                Buttons.Add((text, -1, handler));
                return this;
            }

            public AlertDialog Show()
            {
                var dialog = new AlertDialog(this);
                dialog.Show();
                return dialog;
            }
        }

        public void Show()
        {
            var views = (builder.View as ViewGroup)?.Descendants().ToList() ?? new List<View> { builder.View };
            var fields = views.OfType<EditText>().ToList();
            var buttons = string.Join(" | ", builder.Buttons.Select(b => b.Text));

            Screen.Write("[dialog] " + builder.Title);
            foreach (var view in views.OfType<TextView>())
                Screen.Write(view is EditText field
                    ? $"  [{(field.InputType.HasFlag(InputTypes.TextVariationPassword) ? new string('*', field.Text.Length) : field.Text)}]"
                    : "  " + view.Text);
            Screen.Write($"  {buttons}");
            Screen.Write($"[dialog] type a line for each of the {fields.Count} fields (empty keeps it), then {buttons}");
            _ = AnswerAsync(fields);
        }

        async Task AnswerAsync(List<EditText> fields)
        {
            var typed = new List<string>();
            foreach (var field in fields)
                typed.Add(await Screen.ReadLineAsync() ?? string.Empty);

            while (true)
            {
                var line = await Screen.ReadLineAsync();
                if (line is null)
                    return;
                var button = builder.Buttons.FirstOrDefault(b => string.Equals(b.Text, line.Trim(), StringComparison.OrdinalIgnoreCase));
                if (button.Text is null)
                {
                    Screen.Write("[dialog] press " + string.Join(" or ", builder.Buttons.Select(b => b.Text)));
                    continue;
                }

                Looper.MainLooper.Post(() =>
                {
                    for (var i = 0; i < fields.Count; i++)
                        if (typed[i].Length > 0)
                            fields[i].Text = typed[i];
                    // The dialog is not dismissed after the click, as Android's would be by
                    // default; it only stops reading typed lines.
                    button.Handler?.Invoke(this, new DialogClickEventArgs(button.Which));
                });
                return;
            }
        }
    }
}

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object { }

    public static class BitmapFactory
    {
        /// <summary>A placeholder: the stand-in screen draws no pictures.</summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) => new Bitmap();
    }

    public readonly struct Color
    {
        readonly int argb;

        Color(int argb) => this.argb = argb;

        public static Color Black => new Color(unchecked((int)0xFF000000));

        public static implicit operator int(Color color) => color.argb;
    }
}

namespace Android.Webkit
{
    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    /// <summary>No script engine: a script's result is always null.</summary>
    public class WebView : View
    {
        public WebView(Context context) : base(context) { }

        public void EvaluateJavascript(string script, IValueCallback resultCallback) =>
            PostDelayed(() => resultCallback?.OnReceiveValue(null), 0);
    }
}
