using ZalviRen.VLP.Converters;
using ZalviRen.VLP.Strings;
using ZalviRen.VLP.ViewModels;
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// The photocell row of the custom settings: its switch is the view model's IsModeEnabled, and
    /// while on it offers the photocell mode (for sensors that have modes) and the set points the
    /// chosen mode uses. Sensors with a darkness set point name the first one the daylight set
    /// point.
    /// </summary>
    public class SettingsModeItem : SettingsBaseItem
    {
        private Label setPoint1Title;
        private StackLayout setPoint1Row;
        private StackLayout setPoint2Row;

        public SettingsModeItem()
        {
            SetBinding(IsInputEnabledProperty, new Binding(nameof(SensorSettingsCustomVM.IsModeEnabled), BindingMode.TwoWay));

            var modePicker = new Picker { ItemDisplayBinding = new Binding(".", converter: new PhotocellModeConverter()) };
            modePicker.SetBinding(IsVisibleProperty, nameof(SensorSettingsCustomVM.IsPhotoCellModesSupported));
            modePicker.SetBinding(Picker.ItemsSourceProperty, nameof(SensorSettingsCustomVM.PhotoCellModes));
            modePicker.SetBinding(Picker.SelectedItemProperty, nameof(SensorSettingsCustomVM.PhotoCellMode), BindingMode.TwoWay);

            setPoint1Title = new Label { VerticalOptions = LayoutOptions.Center };
            setPoint1Row = createSetPointRow(setPoint1Title, nameof(SensorSettingsCustomVM.SetpointValues1), nameof(SensorSettingsCustomVM.PhotoCellCalibrationFc));
            setPoint2Row = createSetPointRow(new Label { Text = Localization.DarknessSetPoint, VerticalOptions = LayoutOptions.Center },
                nameof(SensorSettingsCustomVM.SetpointValues2), nameof(SensorSettingsCustomVM.PhotoCellCalibrationFcDarkness));

            Content = new StackLayout
            {
                Spacing = 0,
                Children = { modePicker, setPoint1Row, setPoint2Row }
            };
        }

        private static StackLayout createSetPointRow(Label title, string valuesPath, string valuePath)
        {
            var picker = new Picker { ItemDisplayBinding = new Binding(".", stringFormat: "{0} fc"), HorizontalOptions = LayoutOptions.EndAndExpand };
            picker.SetBinding(Picker.ItemsSourceProperty, valuesPath);
            picker.SetBinding(Picker.SelectedItemProperty, valuePath, BindingMode.TwoWay);
            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { title, picker }
            };
        }

        /// <summary>
        /// Whether the sensor has a darkness set point is fixed per sensor, so the set point rows
        /// are bound once the view model is known.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var vm = BindingContext as SensorSettingsCustomVM;
            if (vm == null)
            {
                return;
            }
            bool dual = vm.IsDualPhotoCellModeSupported;
            setPoint1Title.Text = dual ? Localization.DaylightSetPoint : Localization.SetPoint;
            setPoint1Row.SetBinding(IsVisibleProperty, dual
                ? nameof(SensorSettingsCustomVM.PhotoCellCalibrationSettingsDaylightAvailable)
                : nameof(SensorSettingsCustomVM.PhotoCellCalibrationSettingsAvailable));
            if (dual)
            {
                setPoint2Row.SetBinding(IsVisibleProperty, nameof(SensorSettingsCustomVM.PhotoCellCalibrationSettingsDarknessAvailable));
            }
            else
            {
                setPoint2Row.IsVisible = false;
            }
        }
    }
}
