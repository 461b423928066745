/*
 * Keeps a BindablePicker of display strings in step with Items and SelectedItem. A change of Items
 * rebuilds the strings through Converter and selects the current item's text again. A change of
 * SelectedItem selects that item's text. A pick by the user is turned back into an item and
 * written to SelectedItem. Every path calls Converter, so it must be set before Items or
 * SelectedItem get values.
 */
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// A settings row choosing one of Items. The picker lists the items as Converter shows them,
    /// and a picked text goes back to an item through Converter.ConvertBack.
    /// </summary>
    public class SettingsPickerItem : SettingsBaseItem
    {
        public static readonly BindableProperty ConverterProperty =
            BindableProperty.Create(nameof(Converter), typeof(IValueConverter), typeof(SettingsPickerItem), null);

        public static readonly BindableProperty ItemsProperty =
            BindableProperty.Create(nameof(Items), typeof(IList), typeof(SettingsPickerItem), null, propertyChanged: OnItemsChanged);

        /// <summary>
        /// TwoWay by default, so a pick reaches a bound view model without setting a mode on the
        /// binding.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SettingsPickerItem), null, BindingMode.TwoWay, propertyChanged: OnSelectedItemChanged);

        /// <summary>
        /// Holds display strings only; the items themselves stay in Items.
        /// </summary>
        private BindablePicker picker;

        public SettingsPickerItem()
        {
            picker = new BindablePicker { VerticalOptions = LayoutOptions.Center };
            // Emptying the list while the items are replaced picks nothing for a moment; that is
            // not a choice of the user.
            picker.SelectedItemChangedEvent += (string text) =>
            {
                if (text != null)
                {
                    // ConvertBack gets only the text, so the converter has to map each string it
                    // shows back to its item.
                    SelectedItem = Converter.ConvertBack(text, typeof(object), null, CultureInfo.CurrentCulture);
                }
            };
            Content = picker;
        }

        public IValueConverter Converter
        {
            get { return (IValueConverter)GetValue(ConverterProperty); }
            set { SetValue(ConverterProperty, value); }
        }

        public IList Items
        {
            get { return (IList)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        private string convert(object item)
        {
            return (string)Converter.Convert(item, typeof(string), null, CultureInfo.CurrentCulture);
        }

        private static void OnItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            SettingsPickerItem item = (SettingsPickerItem)bindable;
            item.picker.Items.Clear();
            if (newValue != null)
            {
                foreach (object value in (IList)newValue)
                {
                    item.picker.Items.Add(item.convert(value));
                }
            }
            // Clearing the list drops the picker's selection, so the current item is selected
            // again by its text; for example, with SelectedItem B, going from Items [A, B] to [A,
            // B, C] still ends with B's text selected.
            item.picker.SelectedItem = item.convert(item.SelectedItem);
        }

        private static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            SettingsPickerItem item = (SettingsPickerItem)bindable;
            // A pick by the user comes back here through SelectedItem and sets the text the picker
            // already shows.
            item.picker.SelectedItem = item.convert(newValue);
        }
    }
}
