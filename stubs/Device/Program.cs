// Stand-in for the phone: it launches MainActivity as Android does and keeps its main looper
// running; standard output is the screen and each line of standard input is the user's touch:
// "tap TEXT" (or "tap TEXT #2", the second thing showing it), "swipe", "back",
// "notification TEXT" (an action, or the title, of a posted notification), an empty line to look
// again, or, while a dialog is open, the dialog's answer. The end of input closes the app.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Android.OS;
using PriviTia.Droid;

var activity = Activity.Launch<MainActivity>();
activity.Settle();
activity.PrintScreen();

string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Trim().Split(' ', 2);
    var text = words.Length > 1 ? words[1].Trim() : "";
    if (MainActivity.IsDialogOpen)
        Screen.Type(line);
    else if (words[0] == "tap")
        Tap(text);
    else if (words[0] == "swipe" && !activity.Swipe())
        Screen.Write("[device] no carousel to swipe");
    else if (words[0] == "back")
        activity.Back();
    else if (words[0] == "notification")
        Notification(text);
    else if (words[0] is not ("" or "swipe"))
        Screen.Write("[device] type: tap TEXT [#N] | swipe | back | notification TEXT | an empty line");

    activity.Settle();
    if (activity.IsDestroyed)
        break;
    if (!MainActivity.IsDialogOpen)
        activity.PrintScreen();
}

if (!activity.IsDestroyed)
    activity.Finish();
return 0;

void Tap(string text)
{
    var nth = Regex.Match(text, @"^(.+?)\s+#(\d+)$");
    if (!(nth.Success ? activity.Tap(nth.Groups[1].Value, int.Parse(nth.Groups[2].Value)) : activity.Tap(text)))
        Screen.Write($"[device] nothing to tap shows \"{text}\"");
}

static void Notification(string text)
{
    var notifications = NotificationManager.Posted.Values.ToList();
    var intent = notifications.SelectMany(n => n.Actions).FirstOrDefault(a => string.Equals(a.Title, text, StringComparison.OrdinalIgnoreCase))?.ActionIntent
        ?? notifications.FirstOrDefault(n => string.Equals(n.Title, text, StringComparison.OrdinalIgnoreCase))?.ContentIntent;
    if (intent is null)
        Screen.Write($"[device] no notification shows \"{text}\"");
    else
        Looper.MainLooper.Run(intent.Send);
}
