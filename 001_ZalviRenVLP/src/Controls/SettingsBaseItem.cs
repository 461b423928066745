using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// Base of the settings rows. It uses the app's settings item template: the title on the left,
    /// a switch on the right, and between them the hint while the switch is off or this row's
    /// Content while it is on. State dims or disables the whole row.
    /// </summary>
    public class SettingsBaseItem : ContentView
    {
        /// <summary>
        /// Width of the title column, so the inputs of several rows line up.
        /// </summary>
        public const int DEFAULT_TITLE_WIDTH = 110;

        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(SettingsBaseItem), null);

        public static readonly BindableProperty HintProperty =
            BindableProperty.Create(nameof(Hint), typeof(string), typeof(SettingsBaseItem), null);

        public static readonly BindableProperty TitleWidthProperty =
            BindableProperty.Create(nameof(TitleWidth), typeof(double), typeof(SettingsBaseItem), (double)DEFAULT_TITLE_WIDTH);

        public static readonly BindableProperty IsInputEnabledProperty =
            BindableProperty.Create(nameof(IsInputEnabled), typeof(bool), typeof(SettingsBaseItem), false, BindingMode.TwoWay);

        /// <summary>
        /// TwoWay like the template's DisabledGrid.State, whose write-back would otherwise clear a
        /// one-way binding set on this row.
        /// </summary>
        public static readonly BindableProperty StateProperty =
            BindableProperty.Create(nameof(State), typeof(ViewState), typeof(SettingsBaseItem), ViewState.Enabled, BindingMode.TwoWay);

        public SettingsBaseItem()
        {
            ControlTemplate = (ControlTemplate)Application.Current.Resources["SettingsItemTemplate"];
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string Hint
        {
            get { return (string)GetValue(HintProperty); }
            set { SetValue(HintProperty, value); }
        }

        public double TitleWidth
        {
            get { return (double)GetValue(TitleWidthProperty); }
            set { SetValue(TitleWidthProperty, value); }
        }

        /// <summary>
        /// The row's switch: on means the option is chosen and its input shows.
        /// </summary>
        public bool IsInputEnabled
        {
            get { return (bool)GetValue(IsInputEnabledProperty); }
            set { SetValue(IsInputEnabledProperty, value); }
        }

        public ViewState State
        {
            get { return (ViewState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }
    }
}
