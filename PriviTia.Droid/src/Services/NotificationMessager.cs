using Android.OS;
using Android.Support.V4.Media.Session;

using PriviTia.Droid.Controls;

namespace PriviTia.Droid.Services
{
    /// <summary>
    /// Sends a player's state to NotificationService through the Messenger it got on connecting.
    /// </summary>
    public static class NotificationMessager
    {
        /// <summary>
        /// Does nothing while the player has no Messenger (not connected yet, or disconnected).
        /// </summary>
        public static void SetSessionToken(Messenger? messenger, int notificationId, PlayerStates state, string? title, MediaSessionCompat.Token? token)
        {
            if (messenger is null)
            {
                return;
            }

            Message message = Message.Obtain();
            message.What = notificationId;
            message.Arg1 = (int)state;
            message.Data.PutString(NotificationService.TitleKey, title);
            message.Data.PutParcelable(NotificationService.TokenKey, token);

            messenger.Send(message);
        }
    }
}
