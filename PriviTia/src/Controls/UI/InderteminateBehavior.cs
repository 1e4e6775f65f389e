/*
 * Drives a ProgressBar's Progress with one named animation. The animation starts when the bar is
 * attached or becomes visible, and it is aborted when the bar hides or the behavior is detached.
 * Only IsVisible changes are watched.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace PriviTia.Controls.UI
{
    /// <summary>
    /// Makes a progress bar indeterminate: while it is visible its progress runs from empty to
    /// full over and over.
    /// </summary>
    public class InderteminateBehavior : Behavior<ProgressBar>
    {
        /// <summary>
        /// One name for the animation, so that AnimationIsRunning, AbortAnimation and Commit all
        /// refer to the same animation on a bar.
        /// </summary>
        private const string AnimationName = nameof(InderteminateBehavior);

        protected override void OnAttachedTo(ProgressBar bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.PropertyChanged += OnProgressBarPropertyChanged;
            Update(bindable);
        }

        protected override void OnDetachingFrom(ProgressBar bindable)
        {
            bindable.PropertyChanged -= OnProgressBarPropertyChanged;
            bindable.AbortAnimation(AnimationName);
            base.OnDetachingFrom(bindable);
        }

        private void OnProgressBarPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisualElement.IsVisibleProperty.PropertyName)
            {
                Update((ProgressBar)sender);
            }
        }

        private static void Update(ProgressBar bar)
        {
            if (!bar.IsVisible)
            {
                bar.AbortAnimation(AnimationName);
                return;
            }

            // Stops a second animation from being stacked on the first when IsVisible is set again
            // while one is running.
            if (!bar.AnimationIsRunning(AnimationName))
            {
                // Runs Progress from 0 to 1 over 1000 ms; the repeat callback restarts it only
                // while the bar is still visible.
                new Animation(v => bar.Progress = v).Commit(bar, AnimationName, length: 1000, repeat: () => bar.IsVisible);
            }
        }
    }
}
