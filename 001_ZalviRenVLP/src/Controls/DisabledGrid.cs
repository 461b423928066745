/*
 * Grid that carries bindable State and StateVisible properties built by the shared helper, plus a
 * disabled opacity fixed at construction.
 */
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    public class DisabledGrid : Grid, AnimatedView
    {
        public static readonly BindableProperty StateProperty = AnimatedContentViewHelper.CreateStateProperty<DisabledGrid>();
        public static readonly BindableProperty StateVisibleProperty = AnimatedContentViewHelper.CreateStateVisibleProperty<DisabledGrid>();
        private double opacityDisabled;

        /// <summary>
        /// The parameterless constructor defaults the disabled opacity to 0.5.
        /// </summary>
        public DisabledGrid() : this(0.5)
        {
        }

        public DisabledGrid(double opacityDisabled)
        {
            this.opacityDisabled = opacityDisabled;
        }

        /// <summary>
        /// Read-only: the opacity can only be set through the constructor and never changes
        /// afterwards.
        /// </summary>
        public double OpacityDisabled => opacityDisabled;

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
