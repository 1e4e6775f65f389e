/*
 * Three player states, stored in a byte-sized enum.
 */
namespace PriviTia.Droid.Controls {

    public enum PlayerStates : byte {
        Stopped,
        Playing,
        Loading
    }

}
