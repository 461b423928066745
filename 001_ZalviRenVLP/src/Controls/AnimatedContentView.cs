/*
 * Content view that animates its opacity and enabled state when State or StateVisible change,
 * using the shared property logic. Unlike the other animated controls, its dimmed opacity is
 * chosen at construction, so a caller can leave disabled content partly visible instead of fully
 * transparent.
 */
using System.Runtime.CompilerServices;
using ZalviRen.VLP.Utils;
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    public class AnimatedContentView : ContentView, AnimatedView
    {
        /// <summary>
        /// Opacity used for the dimmed states and returned by OpacityDisabled; it is set only by
        /// the constructors.
        /// </summary>
        private double opacityInvisible;

        public static readonly BindableProperty StateProperty = AnimatedContentViewHelper.CreateStateProperty<AnimatedContentView>();
        public static readonly BindableProperty StateVisibleProperty = AnimatedContentViewHelper.CreateStateVisibleProperty<AnimatedContentView>();

        public AnimatedContentView()
        {
            this.opacityInvisible = 0;
        }

        /// <summary>
        /// For example, passing 0.4 makes DisabledDimmed fade the view to 40% opacity rather than
        /// hiding it.
        /// </summary>
        public AnimatedContentView(double opacityInvisible)
        {
            this.opacityInvisible = opacityInvisible;
        }

        public double OpacityDisabled => opacityInvisible;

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
