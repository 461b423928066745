/*
 * Stack layout that fades and enables or disables itself through the shared State and StateVisible
 * bindable properties. The dimmed states fade it, together with its children, to zero opacity.
 */
using System.Runtime.CompilerServices;
using ZalviRen.VLP.Utils;
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    public class AnimatedStackLayout: StackLayout, AnimatedView
    {
        public static readonly BindableProperty StateProperty = AnimatedContentViewHelper.CreateStateProperty<AnimatedStackLayout>();
        public static readonly BindableProperty StateVisibleProperty = AnimatedContentViewHelper.CreateStateVisibleProperty<AnimatedStackLayout>();

        /// <summary>
        /// Dimmed opacity is fixed at zero, so DisabledDimmed hides the layout visually.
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
