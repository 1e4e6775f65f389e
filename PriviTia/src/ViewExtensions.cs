/*
 * Animates a color on a Xamarin.Forms element by interpolating each RGBA channel, and exposes the
 * animation's completion as an awaitable Task.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PriviTia
{
    public static class ViewExtensions
    {
        public static Task<bool> ColorTo(this VisualElement self, Color fromColor, Color toColor, Action<Color> callback, uint length = 250, Easing easing = default)
        {
            // t runs from 0 to 1; for example, from black to white at t = 0.5 this gives RGB (0.5,
            // 0.5, 0.5).
            Func<double, Color> transform = (t) =>
                Color.FromRgba(fromColor.R + t * (toColor.R - fromColor.R),
                fromColor.G + t * (toColor.G - fromColor.G),
                fromColor.B + t * (toColor.B - fromColor.B),
                fromColor.A + t * (toColor.A - fromColor.A));
            return ColorAnimation(self, "ColorTo", transform, callback, length, easing);
        }

        public static void CancelAnimation(this VisualElement self)
        {
            // Aborts by the same name that ColorTo registers.
            self.AbortAnimation("ColorTo");
        }

        static Task<bool> ColorAnimation(VisualElement element, string name, Func<double, Color> transform, Action<Color> callback, uint length, Easing easing)
        {
            easing = easing ?? Easing.Linear;
            TaskCompletionSource<bool> taskCompletionSource = new TaskCompletionSource<bool>();
            // Frames are requested every 16 ms. The finished callback completes the Task with true
            // if the animation was cancelled.
            element.Animate(name, transform, callback, 16, length, easing, (v, c) => taskCompletionSource.SetResult(c));
            return taskCompletionSource.Task;
        }
    }
}
