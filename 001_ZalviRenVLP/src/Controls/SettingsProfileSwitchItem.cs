/*
 * A profile row: the profile name sits in a column that takes the spare width, and a link sized to
 * its text sits on the right. The title text, the link's visibility and its tap command all come
 * from the row's own bindable properties, through bindings whose source is the row itself. The
 * page therefore sets only those properties, and the inner labels follow them.
 */
using System.Windows.Input;
using ZalviRen.VLP.Strings;
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// The profile row of the profile presets: the chosen profile's name and, where switching is
    /// allowed, a link that runs LinkCommand to choose another.
    /// </summary>
    public class SettingsProfileSwitchItem : Grid
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(SettingsProfileSwitchItem), null);

        public static readonly BindableProperty LinkCommandProperty =
            BindableProperty.Create(nameof(LinkCommand), typeof(ICommand), typeof(SettingsProfileSwitchItem), null);

        /// <summary>
        /// Defaults to true, so the link shows unless the page turns it off.
        /// </summary>
        public static readonly BindableProperty LinkVisibleProperty =
            BindableProperty.Create(nameof(LinkVisible), typeof(bool), typeof(SettingsProfileSwitchItem), true);

        public SettingsProfileSwitchItem()
        {
            Style = (Style)Application.Current.Resources["SettingsItemContainerGrid"];
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var title = new Label { Style = (Style)Application.Current.Resources["SettingsInfoItemTitle"] };
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            Children.Add(title, 0, 0);

            // The link is a plain label colored with the button background resource so that it
            // reads as a link; only the tap recognizer below makes it respond to taps.
            var link = new Label { Text = Localization.SettingsProfileSwitch, TextColor = (Color)Application.Current.Resources["ButtonBackgroundColor"], VerticalOptions = LayoutOptions.Center };
            link.SetBinding(IsVisibleProperty, new Binding(nameof(LinkVisible), source: this));
            var tap = new TapGestureRecognizer();
            // Binding the command, rather than copying it, means a LinkCommand set or replaced
            // after construction still reaches the tap; while it is null, a tap does nothing.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(LinkCommand), source: this));
            link.GestureRecognizers.Add(tap);
            Children.Add(link, 1, 0);
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public ICommand LinkCommand
        {
            get { return (ICommand)GetValue(LinkCommandProperty); }
            set { SetValue(LinkCommandProperty, value); }
        }

        public bool LinkVisible
        {
            get { return (bool)GetValue(LinkVisibleProperty); }
            set { SetValue(LinkVisibleProperty, value); }
        }
    }
}
