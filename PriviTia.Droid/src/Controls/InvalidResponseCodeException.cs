/*
 * Declares an internal class with no members in the controls namespace.
 */
namespace PriviTia.Droid.Controls {
    class InvalidResponseCodeException {
    }
}
