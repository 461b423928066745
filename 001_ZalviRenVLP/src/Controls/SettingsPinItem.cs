using ZalviRen.VLP.Strings;
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// The PIN row: an entry that starts with PinDefault and reports every typed text as Pin.
    /// </summary>
    public class SettingsPinItem : Grid
    {
        public static readonly BindableProperty PinDefaultProperty =
            BindableProperty.Create(nameof(PinDefault), typeof(string), typeof(SettingsPinItem), null, propertyChanged: OnPinDefaultChanged);

        public static readonly BindableProperty PinProperty =
            BindableProperty.Create(nameof(Pin), typeof(string), typeof(SettingsPinItem), null, BindingMode.OneWayToSource);

        private Entry entry;

        public SettingsPinItem()
        {
            Style = (Style)Application.Current.Resources["SettingsItemContainerGrid"];
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(SettingsBaseItem.DEFAULT_TITLE_WIDTH) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            Children.Add(new Label { Text = Localization.SensorSettingsPIN, Style = (Style)Application.Current.Resources["SettingsInfoItemTitle"] }, 0, 0);

            entry = new NoUnderlineEntry { Placeholder = Localization.SensorSettingsPIN, Keyboard = Keyboard.Numeric };
            entry.TextChanged += (sender, e) => Pin = e.NewTextValue;
            Children.Add(entry, 1, 0);
        }

        public string PinDefault
        {
            get { return (string)GetValue(PinDefaultProperty); }
            set { SetValue(PinDefaultProperty, value); }
        }

        public string Pin
        {
            get { return (string)GetValue(PinProperty); }
            set { SetValue(PinProperty, value); }
        }

        /// <summary>
        /// Puts the default PIN back into the entry.
        /// </summary>
        public void reset()
        {
            entry.Text = PinDefault;
        }

        /// <summary>
        /// Fills the entry when the page first binds it; a row taken out of the page and put back
        /// (reorder, hide) loses and regains its binding context and keeps what the user typed.
        /// </summary>
        private static void OnPinDefaultChanged(BindableObject bindable, object oldValue, object newValue)
        {
            SettingsPinItem item = (SettingsPinItem)bindable;
            if (item.entry.Text == null)
            {
                item.reset();
            }
        }
    }
}
