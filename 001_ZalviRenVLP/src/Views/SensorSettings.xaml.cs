using Xamarin.Forms;
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Strings;
using ZalviRen.VLP.ViewModels;

namespace ZalviRen.VLP.Views
{
    /// <summary>
    /// A sensor's settings page with three tabs: 0 custom settings, 1 profile presets, 2 factory
    /// reset. ble chooses programming over Bluetooth or by light. The setting groups of the custom
    /// tab can be reordered and hidden in edit mode.
    /// </summary>
    public partial class SensorSettings : EditContentPage
    {
        private SensorSettingsVM vm;
        private SensorSettingsCustomVM customVM;
        private SensorSettingsProfilePresetsVM profilePresetsVM;
        private SensorSettingsFactoryResetVM factoryResetVM;

        /// <summary>
        /// Each tab's view is built the first time it is shown and kept.
        /// </summary>
        private View[] pages = new View[3];

        public override string HelpFile { get { return "vlp_legacy"; } }

        public SensorSettings(Sensor sensor, bool ble)
        {
            InitializeComponent();

            customVM = new SensorSettingsCustomVM(this, sensor, ble);
            customVM.EditContentPage = this;
            profilePresetsVM = new SensorSettingsProfilePresetsVM(this, sensor, customVM.Profile.Type);
            factoryResetVM = new SensorSettingsFactoryResetVM(sensor, ble);
            vm = new SensorSettingsVM(this, sensor, ble, Navigation, customVM, profilePresetsVM, factoryResetVM);
            vm.Initialize(Resources);
            BindingContext = vm;

            InflatePage(0);

            JalrotraNavigationPage.SetCenterTitle(this, StringResources.GetSensorActionBarTitle(sensor));
            JalrotraNavigationPage.SetCenterSubtitle(this, ble ? Localization.DeviceTypeBLE : Localization.DeviceTypeVLP);
            JalrotraNavigationPage.SetCenterMode(this, JalrotraNavigationPage.CenterMode.TitleSubtitle);
        }

        /// <summary>
        /// Shows the tab's view. Only the custom tab has an empty view and the edit toolbar item.
        /// </summary>
        public void InflatePage(int page)
        {
            if (pages[page] == null)
            {
                pages[page] = createPage(page);
            }
            content.Content = pages[page];

            if (page == 0)
            {
                customVM.OnPageSelected();
            }
            else
            {
                HideAllMesages();
            }
            SetupToolbar();
        }

        /// <summary>
        /// Drops the profile presets view, so the next time it is shown it is built for the newly
        /// chosen profile.
        /// </summary>
        public void RemoveProfilePresetsPage()
        {
            pages[1] = null;
        }

        public void SetupToolbar()
        {
            if (vm.Page == 0 && customVM.UIElements != null)
            {
                AddEditToolbarItem(customVM.UIElements.Count);
            }
            else
            {
                RemoveEditToolbarItem();
            }
        }

        private View createPage(int page)
        {
            switch (page)
            {
                case 0:
                    return new SensorSettingsCustom(customVM);
                case 1:
                    return new SensorSettingsProfilePresets(profilePresetsVM);
                default:
                    return createFactoryResetPage();
            }
        }

        /// <summary>
        /// The factory reset tab asks only for the PIN the reset is sent with: the custom tab's
        /// Security group, which the factory reset view model never puts in edit mode.
        /// </summary>
        private View createFactoryResetPage()
        {
            bool ble = factoryResetVM.IsBle;
            SensorSetting pinSetting = new SensorSetting(factoryResetVM.Sensor.Id,
                ble ? SensorSettingsOrder.SENSOR_TYPE_BLE : SensorSettingsOrder.SENSOR_TYPE_VLP, 9, 0, SensorSettingType.Pin);
            BaseSensorSetting pin = ble ? (BaseSensorSetting)new SensorSettingPinBle(pinSetting) : new SensorSettingPin(pinSetting);
            pin.BindingContext = factoryResetVM;
            return pin;
        }

        protected override bool IsEditModeEnabled()
        {
            return EditMode.Instance.IsSensorSettingsEditEnabled;
        }

        /// <summary>
        /// The custom settings and the page's buttons follow every change of edit mode.
        /// </summary>
        protected override void SetEditModeEnabled(bool enabled)
        {
            EditMode.Instance.IsSensorSettingsEditEnabled = enabled;

            customVM.onEditModeEnabledChanged();
            vm.OnEditModeChanged();
        }

        protected override void CancelEditMode()
        {
            EditMode.Instance.CancelSensorSettingsEditMode();
        }

        protected override void onEditModeSaveClicked()
        {
            base.onEditModeSaveClicked();

            customVM.onEditModeSaveClicked();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            customVM.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            customVM.OnDisappearing();
        }
    }
}
