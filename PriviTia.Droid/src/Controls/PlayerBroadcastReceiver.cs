/*
 * Routes the notification's play, stop and dispose broadcasts to one player. Register builds a
 * receiver for that player, gives it a filter for the three actions and registers it on the given
 * context. OnReceive then calls the matching listener method and ignores intents with no action or
 * any other action. The receiver is returned so the caller holds it.
 */
using Android.Content;

namespace PriviTia.Droid.Controls
{
    public class PlayerBroadcastReceiver : BroadcastReceiver
    {
        public const string ActionDispose = "PriviTia.Droid.Controls.PlayerBroadcastReceiver.ActionDispose";

        private readonly IPlayerBroadcastReceiverListener player;

        public PlayerBroadcastReceiver(IPlayerBroadcastReceiverListener listener)
        {
            this.player = listener;
        }

        public override void OnReceive(Context? context, Intent? intent)
        {
            if (intent?.Action is null)
            {
                return;
            }

            switch (intent.Action)
            {
                // These strings must match the ones NotificationFactory.CreateActions puts on its
                // pending intents.
                case "com.google.android.exoplayer.play":
                    player.Play();
                    break;

                case "com.google.android.exoplayer.stop":
                    player.Stop();
                    break;

                case ActionDispose:
                    player.Dispose();
                    break;
            }
        }

        public static BroadcastReceiver Register(IPlayerBroadcastReceiverListener player, Context context)
        {
            PlayerBroadcastReceiver receiver = new PlayerBroadcastReceiver(player);

            IntentFilter filter = new IntentFilter(ActionDispose);
            filter.AddAction("com.google.android.exoplayer.play");
            filter.AddAction("com.google.android.exoplayer.stop");

            context.RegisterReceiver(receiver, filter);

            return receiver;
        }
    }
}
