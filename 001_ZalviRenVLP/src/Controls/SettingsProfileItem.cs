/*
 * A settings row for typing a profile name: a fixed-width title label, and an entry filling the
 * rest of the row whose text and Value are kept equal in both directions.
 */
using ZalviRen.VLP.Strings;
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// The name row of a new profile: an entry whose text is Value.
    /// </summary>
    public class SettingsProfileItem : Grid
    {
        /// <summary>
        /// The binding is two-way by default, so a page that binds Value without a mode gets the
        /// typed name back; the null default leaves the entry empty.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(string), typeof(SettingsProfileItem), null, BindingMode.TwoWay);

        public SettingsProfileItem()
        {
            Style = (Style)Application.Current.Resources["SettingsItemContainerGrid"];
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(SettingsBaseItem.DEFAULT_TITLE_WIDTH) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            Children.Add(new Label { Text = Localization.SettingsProfileItem, Style = (Style)Application.Current.Resources["SettingsInfoItemTitle"] }, 0, 0);

            var entry = new NoUnderlineEntry { Placeholder = Localization.SettingsProfileItem };
            // The source is the row itself, not its BindingContext, so this link holds whatever
            // context the page gives the row.
            entry.SetBinding(Entry.TextProperty, new Binding(nameof(Value), BindingMode.TwoWay, source: this));
            Children.Add(entry, 1, 0);
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }
}
