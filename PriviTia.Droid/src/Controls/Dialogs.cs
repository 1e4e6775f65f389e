/*
 * Shows a modal login prompt on the current activity and lets callers await the entered usercode
 * and password. DisplayPasswordPromptAsync builds a vertical layout of two labelled text fields,
 * fills them with the defaults, focuses the usercode field and hands everything to
 * ShowLoginDialog. That method turns the OK and Cancel buttons of an AlertDialog into the result
 * of a TaskCompletionSource, so the caller resumes only after one of them is pressed. The views
 * are created here, so the call belongs on the UI thread.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Xamarin.Essentials;

namespace PriviTia.Droid.Controls {

    public static class Dialogs {

        public static Task<(string Usercode, string Password)> DisplayPasswordPromptAsync(string title, string defaultUser, string defaultPass) {
            Activity context = Platform.CurrentActivity;
            var usercodeLabel = CreateUsercodeLabel(context);
            var usercodeView = CreateUsercodeView(context);
            var passwordLabel = CreatePasswordLabel(context);
            var passwordView = CreatePasswordView(context);

            var container = new LinearLayout(context) {
                Orientation = Orientation.Vertical
            };
            container.AddView(usercodeLabel);
            container.AddView(usercodeView);
            container.AddView(passwordLabel);
            container.AddView(passwordView);
            // Runs before the dialog is shown, but the keyboard request it posts only runs later,
            // after ShowLoginDialog has already displayed the dialog.
            usercodeView.SetFocusWithKeyboard(context);
            usercodeView.Text = defaultUser;
            passwordView.Text = defaultPass;
            return ShowLoginDialog(context, title, container, usercodeView, passwordView);
        }

        private static Task<(string, string)> ShowLoginDialog(Activity context, string title, LinearLayout container, EditText usercodeView, EditText passwordView) {
            // Completed once by whichever button is pressed, since either button dismisses the
            // dialog; the task never faults, and Cancel yields (null, null) rather than an
            // exception.
            TaskCompletionSource<(string, string)> task = new TaskCompletionSource<(string, string)>();
            // Not cancelable, so a back press or an outside touch cannot close the dialog and
            // leave the task pending.
            var dialog = new AlertDialog.Builder(context)
                .SetView(container)
                .SetTitle(title)
                .SetCancelable(false)
                .SetNegativeButton("Cancel", (sender, e) => {
                    task.SetResult((null, null));
                })
                .SetPositiveButton("OK", (sender, e) => {
                    task.SetResult((usercodeView.Text, passwordView.Text));
                });
            dialog.Show();
            return task.Task;
        }

        private static void SetFocusWithKeyboard(this EditText editText, Activity context) {
            editText.RequestFocus();
            // Focus is taken at once, but the soft keyboard is requested 250 ms later through
            // InputMethodManager; Implicit marks the request as not coming directly from the user.
            editText.PostDelayed(() => {
                var inputManager = context.GetSystemService(Context.InputMethodService) as InputMethodManager;
                inputManager.ShowSoftInput(editText, ShowFlags.Implicit);
            }, 250);
        }

        private static EditText CreatePasswordView(Activity context) {
            // The password variation masks the typed characters.
            EditText editText = new EditText(context) {
                InputType = InputTypes.ClassText | InputTypes.TextVariationPassword
            };
            editText.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent) { LeftMargin = 50, RightMargin = 50 };
            return editText;
        }

        private static TextView CreatePasswordLabel(Activity context) {
            TextView textView = new TextView(context) { Text = "Password" };
            textView.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent) { LeftMargin = 50, RightMargin = 50 };
            return textView;
        }

        private static EditText CreateUsercodeView(Activity context) {
            EditText editText = new EditText(context) {
                InputType = InputTypes.ClassText
            };
            editText.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent) { LeftMargin = 50, RightMargin = 50 };
            return editText;
        }

        private static TextView CreateUsercodeLabel(Activity context) {
            TextView textView = new TextView(context) { Text = "Usercode" };
            // Only this first label gets a top margin, which spaces the form from the dialog
            // title; all margins here are in pixels.
            textView.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent) { TopMargin = 50, LeftMargin = 50, RightMargin = 50 };
            return textView;
        }

    }

}
