using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// A sensor list row. The row is taller in edit mode, where the reordering controls show, so a
    /// change of EditModeEnabled asks the list to measure the row again.
    /// </summary>
    public class SensorViewCell : ViewCell
    {
        public static readonly BindableProperty EditModeEnabledProperty =
            BindableProperty.Create(nameof(EditModeEnabled), typeof(bool), typeof(SensorViewCell), false, BindingMode.OneWay, null, OnEditModeEnabledChanged);

        public bool EditModeEnabled
        {
            get { return (bool)GetValue(EditModeEnabledProperty); }
            set { SetValue(EditModeEnabledProperty, value); }
        }

        private static void OnEditModeEnabledChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SensorViewCell)bindable).ForceUpdateSize();
        }
    }
}
