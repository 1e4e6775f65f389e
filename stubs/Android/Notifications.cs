// Stand-in for Android's notifications (Android.App, AndroidX.Core.App) and pending intents: the
// status bar is standard output, "[notification N] title | text | actions: ...", and the posted
// notifications stay readable in NotificationManager.Posted, where a test or the device taps an
// action with its ActionIntent.Send().
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;

namespace Android.App
{
    public enum NotificationPriority { Default = 0 }

    public enum NotificationVisibility { Public = 1 }

    public enum NotificationImportance { None = 0, Low = 2 }

    [System.Flags]
    public enum PendingIntentFlags { CancelCurrent = 1, UpdateCurrent = 2 }

    public class Notification : Java.Lang.Object
    {
        public const string CategoryService = "service";

        public string ChannelId { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
        public IReadOnlyList<Action> Actions { get; internal set; }

        public class Action : Java.Lang.Object
        {
            public Action(int icon, string title, PendingIntent intent)
            {
                Icon = icon;
                Title = title;
                ActionIntent = intent;
            }

            public int Icon { get; }
            public string Title { get; }
            public PendingIntent ActionIntent { get; }
        }

        public override string ToString() => $"{Title} | {Text} | actions: {string.Join(", ", Actions.Select(a => a.Title))}";
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Importance = importance;
        }

        public string Id { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
        public NotificationVisibility LockscreenVisibility { get; set; }

        /// <summary>
        /// Lights and badge settings are dropped; Android keeps them on the channel.
        /// </summary>
        public void EnableLights(bool lights) { }
        public void SetShowBadge(bool showBadge) { }
    }

    public sealed class NotificationManager : Java.Lang.Object
    {
        static readonly NotificationManager instance = new NotificationManager();
        static readonly Dictionary<int, Notification> posted = new Dictionary<int, Notification>();
        static readonly Dictionary<string, NotificationImportance> channels = new Dictionary<string, NotificationImportance>();

        /// <summary>The notifications on the screen now, by id (a copy).</summary>
        public static IReadOnlyDictionary<int, Notification> Posted
        {
            get { lock (posted) return new Dictionary<int, Notification>(posted); }
        }

        public static NotificationManager FromContext(Context context) => instance;

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (posted)
                channels[channel.Id] = channel.Importance;
        }

        public void DeleteNotificationChannel(string channelId)
        {
            lock (posted)
                channels.Remove(channelId);
        }

        /// <summary>
        /// Shows (or updates) the notification; one whose channel does not exist, or is of importance
        /// None (blocked), is dropped, as from API 26.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            var line = notification.ToString();
            lock (posted)
            {
                if (!channels.TryGetValue(notification.ChannelId, out var importance))
                {
                    System.Console.Error.WriteLine($"No channel found for notification {id} (channel {notification.ChannelId})");
                    return;
                }
                if (importance == NotificationImportance.None)
                    return;
                var unchanged = posted.TryGetValue(id, out var shown) && shown.ToString() == line;
                posted[id] = notification;
                if (unchanged)
                    return;
            }
            Screen.Write($"[notification {id}] {line}");
        }

        public void Cancel(int id)
        {
            bool removed;
            lock (posted)
                removed = posted.Remove(id);
            if (removed)
                Screen.Write($"[notification {id}] cancelled");
        }
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        readonly Context context;
        readonly Intent intent;
        readonly bool broadcast;

        PendingIntent(Context context, Intent intent, bool broadcast)
        {
            this.context = context;
            this.intent = intent;
            this.broadcast = broadcast;
        }

        /// <summary>
        /// The request code and flags are ignored: each call makes a new PendingIntent, whereas
        /// Android returns or updates a matching existing one as UpdateCurrent or CancelCurrent
        /// ask.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent(context, intent, false);

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent(context, intent, true);

        /// <summary>A broadcast goes to its receivers; the app's own activity is already in front.</summary>
        public void Send()
        {
            if (broadcast)
                context.SendBroadcast(intent);
            else
                Screen.Write($"[activity] {intent.Component.ClassName}");
        }
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public class Style { }

        public class Action : Notification.Action
        {
            public Action(int icon, string title, PendingIntent intent) : base(icon, title, intent) { }
        }

        public class Builder
        {
            readonly string channelId;
            readonly List<Notification.Action> actions = new List<Notification.Action>();
            string title, text;
            PendingIntent contentIntent;

            public Builder(Context context, string channelId) => this.channelId = channelId;

            /// <summary>
            /// These setters keep nothing, so ongoing state, icons, colour, category, priority and
            /// style never reach the built notification, unlike AndroidX's builder.
            /// </summary>
            public Builder SetOngoing(bool ongoing) => this;
            public Builder SetShowWhen(bool show) => this;
            public Builder SetOnlyAlertOnce(bool onlyAlertOnce) => this;
            public Builder SetPriority(int priority) => this;
            public Builder SetVisibility(int visibility) => this;
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetLargeIcon(Bitmap icon) => this;
            public Builder SetColorized(bool colorize) => this;
            public Builder SetColor(int argb) => this;
            public Builder SetCategory(string category) => this;
            public Builder SetStyle(Style style) => this;

            public Builder SetContentTitle(string title)
            {
                this.title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                this.text = text;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                contentIntent = intent;
                return this;
            }

            public Builder AddAction(Action action)
            {
                actions.Add(action);
                return this;
            }

            public Notification Build() => new Notification
            {
                ChannelId = channelId,
                Title = title,
                Text = text,
                ContentIntent = contentIntent,
                Actions = actions.ToArray(),
            };
        }
    }

    public sealed class NotificationManagerCompat : Java.Lang.Object
    {
        static readonly NotificationManagerCompat instance = new NotificationManagerCompat();

        public static NotificationManagerCompat From(Context context) => instance;

        public void CreateNotificationChannel(NotificationChannel channel) =>
            NotificationManager.FromContext(null).CreateNotificationChannel(channel);

        public void Notify(int id, Notification notification) =>
            NotificationManager.FromContext(null).Notify(id, notification);
    }
}
