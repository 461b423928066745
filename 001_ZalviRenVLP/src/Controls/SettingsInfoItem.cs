/*
 * Builds a two-column Grid whose two labels bind to this row's own Title and Value, so setting
 * either one, in code or by binding, updates the text shown.
 */
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// A read-only settings row: a title and its value.
    /// </summary>
    public class SettingsInfoItem : Grid
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(SettingsInfoItem), null);

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(string), typeof(SettingsInfoItem), null);

        public SettingsInfoItem()
        {
            // Styles are looked up by key in the application resources, so a missing key makes the
            // constructor throw.
            Style = (Style)Application.Current.Resources["SettingsItemContainerGrid"];
            // The value column takes only the width its text needs, and the title column gets the
            // rest.
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var title = new Label { Style = (Style)Application.Current.Resources["SettingsInfoItemTitle"] };
            // Setting source to this binds the label to the row itself rather than its
            // BindingContext, so it shows Title whatever context the row inherits.
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            Children.Add(title, 0, 0);

            var value = new Label { Style = (Style)Application.Current.Resources["SettingsInfoWithHintItemValue"], HorizontalOptions = LayoutOptions.End };
            value.SetBinding(Label.TextProperty, new Binding(nameof(Value), source: this));
            Children.Add(value, 1, 0);
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }
}
