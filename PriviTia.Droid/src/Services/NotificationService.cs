using System.Collections.Generic;

using Java.Lang;

using Android.App;
using Android.OS;
using Android.Content;
using Android.Support.V4.Media.Session;

using AndroidX.Core.App;

using Xamarin.Essentials;

using PriviTia.Droid.Controls;

namespace PriviTia.Droid.Services
{
    /// <summary>
    /// Bound service behind the players' notifications: a player binds it, sends its state through
    /// the Messenger (NotificationMessager) and gets one ongoing notification per notificationId,
    /// whose action reaches the player through its PlayerBroadcastReceiver.
    /// </summary>
    [Service]
    public class NotificationService : Service
    {
        internal const string TitleKey = "title";
        internal const string TokenKey = "token";

        private readonly HashSet<int> shown = new HashSet<int>();
        private Messenger? messenger;

        public override IBinder OnBind(Intent intent)
        {
            messenger ??= new Messenger(new IncomingHandler(this));
            return messenger.Binder;
        }

        public override void OnDestroy()
        {
            foreach (int notificationId in shown)
            {
                NotificationFactory.Cancel(notificationId, ChannelId(notificationId));
            }

            shown.Clear();
            base.OnDestroy();
        }

        private static string ChannelId(int notificationId) => "PriviTia." + notificationId;

        /// <summary>
        /// Posts or updates the player's notification; only the live player has a session token.
        /// </summary>
        private void Show(int notificationId, PlayerStates state, string? title, MediaSessionCompat.Token? token)
        {
            string channelId = ChannelId(notificationId);
            NotificationFactory.CreateChannel(channelId, token is null ? PriviTia.Properties.Resources.NotificationPodcastAlbumTitle : PriviTia.Properties.Resources.NotificationLiveAlbumTitle);

            Notification notification = NotificationFactory.Builder(notificationId, channelId, title)
                .AddAction(NotificationFactory.CreateActions(state))
                .SetStyle(NotificationFactory.CreateMediaStyle(token))
                .Build();

            NotificationManagerCompat.From(this).Notify(notificationId, notification);
            shown.Add(notificationId);
        }

        private sealed class IncomingHandler : Handler
        {
            private readonly NotificationService service;

            public IncomingHandler(NotificationService service) : base(Looper.MainLooper)
            {
                this.service = service;
            }

            public override void HandleMessage(Message msg)
            {
                service.Show(msg.What, (PlayerStates)msg.Arg1, msg.Data.GetString(TitleKey), msg.Data.GetParcelable(TokenKey) as MediaSessionCompat.Token);
            }
        }

        #region Player side

        /// <summary>
        /// Returns the intent the player keeps for StartService, StopService and its reconnects.
        /// </summary>
        public static Intent BindService(IServiceConnection connection)
        {
            Context context = Platform.AppContext;

            Intent intent = new Intent(context, typeof(NotificationService));
            context.BindService(intent, connection, Bind.AutoCreate);

            return intent;
        }

        /// <summary>
        /// Called once connected: a Messenger to the service, the player's receiver for the
        /// notification actions, and the service started so it outlives a rebind.
        /// </summary>
        public static void StartService(Intent intent, IBinder service, IPlayerBroadcastReceiverListener player, ref Messenger? messenger, ref BroadcastReceiver? receiver)
        {
            Context context = Platform.AppContext;

            messenger = new Messenger(service);
            receiver ??= PlayerBroadcastReceiver.Register(player, context);

            context.StartService(intent);
        }

        public static void StopService(Intent intent, ref BroadcastReceiver? receiver)
        {
            Context context = Platform.AppContext;

            if (receiver is not null)
            {
                context.UnregisterReceiver(receiver);
                receiver = null;
            }

            context.StopService(intent);
        }

        /// <summary>
        /// False when the connection was not bound. Otherwise the player is told it is
        /// disconnected (Android does not do it on unbind) and, after the last state it sends
        /// then, its notification is cancelled.
        /// </summary>
        public static bool TryUnbindService(IServiceConnection connection, int notificationId)
        {
            try
            {
                Platform.AppContext.UnbindService(connection);
            }
            catch (IllegalArgumentException)
            {
                return false;
            }

            Handler handler = new Handler(Looper.MainLooper);
            handler.Post(() =>
            {
                connection.OnServiceDisconnected(NotificationFactory.CreateComponentName<NotificationService>());
                handler.Post(() => NotificationFactory.Cancel(notificationId, ChannelId(notificationId)));
            });

            return true;
        }

        #endregion
    }
}
