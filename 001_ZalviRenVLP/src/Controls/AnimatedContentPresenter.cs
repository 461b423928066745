/*
 * Content presenter that fades and enables or disables itself through the shared State and
 * StateVisible bindable properties. Setting StateVisible to false maps to the dimmed state.
 */
using System.Runtime.CompilerServices;
using ZalviRen.VLP.Utils;
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    internal class AnimatedContentPresenter : ContentPresenter, AnimatedView
    {
        public static readonly BindableProperty StateProperty = AnimatedContentViewHelper.CreateStateProperty<AnimatedContentPresenter>();
        public static readonly BindableProperty StateVisibleProperty = AnimatedContentViewHelper.CreateStateVisibleProperty<AnimatedContentPresenter>();

        /// <summary>
        /// Target opacity for the dimmed states; zero fades the presenter out completely while it
        /// keeps its layout space.
        /// </summary>
        public double OpacityDisabled => 0;

        public ViewState State
        {
            get { return (ViewState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        public bool StateVisible
        {
            get { return (bool)GetValue(StateVisibleProperty); }
            set { SetValue(StateVisibleProperty, value); }
        }
    }
}
