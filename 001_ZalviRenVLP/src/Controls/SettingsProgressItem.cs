/*
 * A row holding a slider from MinimumValue to 100, next to a label showing the value as a whole
 * percent. The slider and the label both bind to the row's Value, so dragging updates Value and
 * the label together, and a page that sets Value moves the slider.
 */
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// A settings row setting a percentage from MinimumValue to 100 with a slider, the value shown
    /// beside it.
    /// </summary>
    public class SettingsProgressItem : SettingsBaseItem
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(double), typeof(SettingsProgressItem), 0.0, BindingMode.TwoWay);

        public static readonly BindableProperty MinimumValueProperty =
            BindableProperty.Create(nameof(MinimumValue), typeof(double), typeof(SettingsProgressItem), 0.0);

        public SettingsProgressItem()
        {
            // Maximum first: a slider starts at 0 to 1 and keeps its value inside that range.
            var slider = new Slider { Maximum = 100, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
            slider.SetBinding(Slider.MinimumProperty, new Binding(nameof(MinimumValue), source: this));
            // Two-way, so dragging writes back into Value; Value itself defaults to two-way for
            // bindings made by the page.
            slider.SetBinding(Slider.ValueProperty, new Binding(nameof(Value), BindingMode.TwoWay, source: this));

            // A fixed width of 45 with end alignment keeps the slider the same width while the
            // text changes between "0%" and "100%".
            var label = new Label { VerticalOptions = LayoutOptions.Center, WidthRequest = 45, HorizontalTextAlignment = TextAlignment.End };
            // F0 rounds to no decimals, so a Value of 42.6 shows as "43%".
            label.SetBinding(Label.TextProperty, new Binding(nameof(Value), stringFormat: "{0:F0}%", source: this));

            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { slider, label }
            };
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double MinimumValue
        {
            get { return (double)GetValue(MinimumValueProperty); }
            set { SetValue(MinimumValueProperty, value); }
        }
    }
}
