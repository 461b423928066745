/*
 * Stack layout with bindable State and StateVisible properties and a disabled opacity fixed at
 * construction; if State is not Enabled when it is built, it starts disabled and dimmed.
 */
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    public class DisabledStackLayout : StackLayout, AnimatedView
    {
        public static readonly BindableProperty StateProperty = AnimatedContentViewHelper.CreateStateProperty<DisabledStackLayout>();
        public static readonly BindableProperty StateVisibleProperty = AnimatedContentViewHelper.CreateStateVisibleProperty<DisabledStackLayout>();
        private double disabledOpacity;

        public DisabledStackLayout() : this(0.5)
        {  
        }

        public DisabledStackLayout(double disabledOpacity)
        {
            // Must be assigned before the check below, since OpacityDisabled reads this field;
            // otherwise Opacity would be set to 0.
            this.disabledOpacity = disabledOpacity;

            // This reads the property's default value, since nothing can have set State yet inside
            // the constructor.
            if (State != ViewState.Enabled)
            {
                IsEnabled = false;
                Opacity = OpacityDisabled;
            }
        }

        public double OpacityDisabled => disabledOpacity;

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
