/*
 * Builds two control templates in code for the App class. The busy-indicator layout stacks the
 * templated content, a loading view and a message label in one grid cell. The settings-item row
 * has a title, a hint and a content presenter that share the middle column, and a switch. Every
 * child is wired to its templated parent with TemplateBinding, so the parent must expose the
 * property paths named here. The settings template also reads styles and a converter from
 * Resources, so those keys must resolve before it is built.
 */
using ZalviRen.VLP.Controls;
using Xamarin.Forms;

namespace ZalviRen.VLP
{
    /// <summary>
    /// App.xaml.cs class
    /// </summary>
    public partial class App : Application {

        /// <summary>
        /// Busy indicator template
        /// </summary>
        private object LoadBusyIndicatorTemplate () {
            var contentPresenter = new ContentPresenter {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };
            // All three children sit in row 0, column 0 of a one-by-one star grid, so they
            // overlap; later entries in Children draw over earlier ones, letting the loading view
            // and message cover the content.
            Grid.SetRow (contentPresenter, 0);
            Grid.SetColumn (contentPresenter, 0);

            var loadingView = new LoadingView ();
            Grid.SetRow (loadingView, 0);
            Grid.SetColumn (loadingView, 0);
            // The loading view is visible only while the templated parent's IsLoading is true.
            loadingView.SetBinding (VisualElement.IsVisibleProperty, new TemplateBinding { Path = "IsLoading" });

            var messageLabel = new Label {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness (10)
            };
            // The label shows only while IsMessageShown is true, and its text comes from the
            // parent's Message.
            messageLabel.SetBinding (VisualElement.IsVisibleProperty, new TemplateBinding { Path = "IsMessageShown" });
            messageLabel.SetBinding (Label.TextProperty, new TemplateBinding { Path = "Message" });
            Grid.SetRow (messageLabel, 0);
            Grid.SetColumn (messageLabel, 0);

            return new Grid {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength (1, GridUnitType.Star) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) }
                },
                Children =
                {
                    contentPresenter,
                    loadingView,
                    messageLabel
                }
            };
        }

        /// <summary>
        /// Settings item template
        /// </summary>
        private object LoadSettingsItemTemplate () {
            // Columns 0 and 2 size to the title and the switch, and column 1 takes the remaining
            // width.
            var container = new DisabledGrid {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Style = (Style)Resources["SettingsItemContainer"],
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            // The container's State follows the templated parent's State.
            container.SetBinding (DisabledGrid.StateProperty, new TemplateBinding { Path = "State" });

            var titleLabel = new Label {
                Style = (Style)Resources["SettingsItemTitleBase"],
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn (titleLabel, 0);
            titleLabel.SetBinding (Label.TextProperty, new TemplateBinding { Path = "Title" });
            // Column 0 is Auto, so TitleWidth sets the title column's width.
            titleLabel.SetBinding (VisualElement.WidthRequestProperty, new TemplateBinding { Path = "TitleWidth" });
            container.Children.Add (titleLabel);

            var hintLabel = new AnimatedLabel {
                Style = (Style)Resources["SettingsItemHint"],
                VerticalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn (hintLabel, 1);
            // The hint shares column 1 with the content presenter; it receives IsInputEnabled
            // passed through the negateConverter resource, while the presenter receives the same
            // value unconverted.
            hintLabel.SetBinding (AnimatedLabel.StateVisibleProperty, new TemplateBinding {
                Path = "IsInputEnabled",
                Converter = (IValueConverter)Resources["negateConverter"]
            });
            hintLabel.SetBinding (Label.TextProperty, new TemplateBinding { Path = "Hint" });
            container.Children.Add (hintLabel);

            var contentPresenter = new AnimatedContentPresenter {
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetColumn (contentPresenter, 1);
            contentPresenter.SetBinding (AnimatedContentPresenter.StateVisibleProperty, new TemplateBinding { Path = "IsInputEnabled" });
            container.Children.Add (contentPresenter);

            var inputSwitch = new Switch {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness (10, 0, 0, 0)
            };
            Grid.SetColumn (inputSwitch, 2);
            // TwoWay means toggling the switch writes IsInputEnabled back to the templated parent,
            // which in turn drives the hint and content presenter bindings above.
            inputSwitch.SetBinding (Switch.IsToggledProperty, new TemplateBinding { Mode = BindingMode.TwoWay, Path = "IsInputEnabled" });
            container.Children.Add (inputSwitch);

            return container;
        }
    }
}
