/*
 * Builds the parts of the players' media notification: the base builder, the media style, the
 * single play or pause action, the channel and the service component name. The action is chosen
 * from the player state and fires a package-scoped broadcast whose action string
 * PlayerBroadcastReceiver listens for, so tapping it calls Play or Stop on the registered player.
 * Channel creation and deletion run only on API 26 and later. The builder's content intent reopens
 * MainActivity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Graphics;
using Android.Support.V4.Media.Session;

using AndroidX.Core.App;

using Xamarin.Essentials;

using MediaStyle = AndroidX.Media.App.NotificationCompat.MediaStyle;

using PriviTia.Controls.Services;
using PriviTia.Properties;

namespace PriviTia.Droid.Controls
{
    internal static class NotificationFactory
    {
        public static NotificationCompat.Builder Builder(int notificationId, string channelId, string song)
        {
            Context context = Platform.AppContext;

            Intent mainIntent = new Intent(context, typeof(MainActivity));
            // The notification id doubles as the request code, so each player's notification keeps
            // its own pending intent, and UpdateCurrent updates an existing one instead of adding
            // another.
            PendingIntent pendingIntent = PendingIntent.GetActivity(context, notificationId, mainIntent, PendingIntentFlags.UpdateCurrent);

            // Ongoing keeps it from being swiped away, and OnlyAlertOnce stops later title or
            // state updates from alerting again.
            NotificationCompat.Builder builder = new NotificationCompat.Builder(context, channelId)
                .SetOngoing(true)
                .SetShowWhen(false)
                .SetOnlyAlertOnce(true)
                .SetPriority((int)NotificationPriority.Default)
                .SetVisibility((int)NotificationVisibility.Public)
                .SetSmallIcon(Resource.Drawable.ic_notification)
                .SetLargeIcon(BitmapFactory.DecodeResource(context.Resources, Resource.Drawable.appicon))
                .SetContentTitle(Resources.ApplicationTitle)
                .SetContentText(song)
                .SetContentIntent(pendingIntent)
                .SetColorized(true)
                .SetColor((int)Color.Black);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                builder.SetCategory(Notification.CategoryService);
            }

            return builder;
        }

        public static MediaStyle CreateMediaStyle(MediaSessionCompat.Token? token)
        {
            // Without a session token the style has no session and no compact actions.
            if (token is null)
            {
                return new MediaStyle();
            }

            // Shows the first action in the collapsed view.
            return new MediaStyle()
                .SetShowActionsInCompactView(new int[] { 0 })
                .SetMediaSession(token);
        }

        public static NotificationCompat.Action CreateActions(PlayerStates state)
        {
            Context context = Platform.AppContext;

            switch (state)
            {
                case PlayerStates.Stopped:
                    {
                        Intent intent = new Intent("com.google.android.exoplayer.play").SetPackage(context.PackageName);
                        // CancelCurrent cancels an earlier pending intent for the same action
                        // before making the new one.
                        PendingIntent action = PendingIntent.GetBroadcast(context, 0, intent, PendingIntentFlags.CancelCurrent);

                        return new NotificationCompat.Action(Resource.Drawable.exo_notification_play, Resources.NotificationPlay, action);
                    }

                case PlayerStates.Playing:
                    {
                        Intent intent = new Intent("com.google.android.exoplayer.stop").SetPackage(context.PackageName);
                        PendingIntent action = PendingIntent.GetBroadcast(context, 0, intent, PendingIntentFlags.CancelCurrent);

                        return new NotificationCompat.Action(Resource.Drawable.exo_notification_pause, Resources.NotificationPause, action);
                    }
            }

            // Loading and any other state get a buffering action without an intent, so tapping it
            // does nothing.
            return new NotificationCompat.Action(Resource.Drawable.exo_notification_small_icon, Resources.NotificationBuffering, null);
        }

        public static void CreateChannel(string channelId, string channelName)
        {
            // Notification channels exist only from API 26 (O).
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            Context context = Platform.AppContext;

            NotificationManagerCompat manager = NotificationManagerCompat.From(context);
            if (manager is null) 
            {
                return; 
            }

            // Importance Low keeps the channel silent with no popup.
            NotificationChannel channel = new NotificationChannel(channelId, channelName, NotificationImportance.Low);
            channel.EnableLights(true);
            channel.SetShowBadge(true);
            channel.Description = channelName;
            channel.LockscreenVisibility = NotificationVisibility.Public;

            manager.CreateNotificationChannel(channel);
        }

        public static void Cancel(int notificationId, string channelId)
        {
            Context context = Platform.AppContext;

            // The notification is cancelled on every version; only removing the channel needs API
            // 26.
            NotificationManager.FromContext(context).Cancel(notificationId);

            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            NotificationManager.FromContext(context).DeleteNotificationChannel(channelId);
        }

        public static ComponentName CreateComponentName<TService>()
        {
            Context context = Platform.AppContext;

            // Before API 23 (M) the constructor takes the type's simple name as the class name;
            // from M on, ComponentName.CreateRelative is used with the same name.
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
            {
                return new ComponentName(context, typeof(TService).Name);
            }

            return ComponentName.CreateRelative(context, typeof(TService).Name);
        }
    }
}
