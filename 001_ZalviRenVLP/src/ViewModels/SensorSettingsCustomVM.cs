/*
 * Backs a sensor-settings editing page by editing a working copy of a Profile and leaving the
 * starting profile aside so ResetToDefault can restore it. The working copy is either built fresh
 * from a Sensor or copied from an existing Profile whose missing values are filled from sensor
 * defaults. Setting Page starts a load of SensorSetting records. Those records, together with
 * per-setting enable flags, decide each control's ViewState and which fields the Profile getter
 * keeps or nulls out. In edit mode, OrderCommand callbacks move or hide settings in DataManager,
 * in Page.Children and in UIElements by the same index, and SaveOrderLoader uploads the order. A
 * broadcast marks the data dirty so the base loader can reload it.
 */
using ZalviRen.VLP.Config;
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Utils;
using ZalviRen.VLP.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using ViewState = ZalviRen.VLP.Controls.ViewState;

namespace ZalviRen.VLP.ViewModels
{
    /// <summary>
    /// Raises PropertyChanged for every computed property that depends on a changed flag, and also
    /// raises OptionsChangedEvent when an enable flag or the PIN changes.
    /// </summary>
    public class SensorSettingsCustomVM : BaseDataLoadVM<List<SensorSetting>>, INotifyPropertyChanged, BroadcastReceiver
    {
        private Sensor sensor;
        /// <summary>
        /// Records captured by type from the last loaded settings list. Each stays null until a
        /// load delivers that type, and isUiVisible and isAddedOnUi treat null as visible, so
        /// before loading every setting counts as shown.
        /// </summary>
        private SensorSetting pinModeSetting;
        private SensorSetting testingSetting;
        private SensorSetting occupancySetting;
        private SensorSetting trimSetting;
        private SensorSetting dimmingOnModeSetting;
        private SensorSetting dimmingDimToOfTimeDelaySetting;
        private SensorSetting photocellSetting;
        /// <summary>
        /// Snapshot that ResetToDefault copies from. In the Profile-based constructor this is the
        /// caller's object itself, after defaults were written into it.
        /// </summary>
        private Profile orgProfile;
        /// <summary>
        /// Working copy that the bound properties read and write. The Profile getter never hands it
        /// out directly, only a filtered copy.
        /// </summary>
        private Profile profile;
        private bool bleOnly;
        /// <summary>
        /// PIN present when the VM was built, exposed through PinDefault as the initial text.
        /// </summary>
        private string pinDefault;
        private SaveOrderLoader saveLoader;
        /// <summary>
        /// True when IConfig reports a device width of 320 or less; selects the narrower fixed
        /// title widths below.
        /// </summary>
        private bool is320dpDevice;
        private SensorSettingsCustom page;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised from every enable-flag setter and from the Pin setter when the value changes;
        /// ResetToDefault bypasses it by writing backing fields.
        /// </summary>
        public delegate void OptionsChanged();
        public event OptionsChanged OptionsChangedEvent;

        /// <summary>
        /// Builds a fresh profile for the sensor with all enable flags left false, so the Profile
        /// getter initially nulls every optional setting.
        /// </summary>
        public SensorSettingsCustomVM(IBaseView view, Sensor sensor, bool ble) :
            base(view, false)
        {
            this.sensor = sensor;
            this.bleOnly = ble;
            this.init(view);

            this.profile = new Profile(sensor);
            // The PIN comes from DataManager's stored value for this sensor kind (BLE or VLP), and
            // test mode starts as Enable.
            this.profile.Pin = DataManager.DefaultManager.GetSensorPin(this.bleOnly);
            this.profile.TestMode = TestMode.Enable;
            // BLE takes precedence; only non-BLE sensors are split into photocell-only and plain
            // VLP types.
            if (ble)
            {
                this.profile.Type = ProfileType.BLE;
            }
            else
            {
                if (sensor.IsPhotoCellOnly)
                {
                    this.profile.Type = ProfileType.VLP_PHOTOCELL_ONLY;
                }
                else
                {
                    this.profile.Type = ProfileType.VLP;
                }
            }
            // Snapshot taken after the defaults above, so ResetToDefault returns to this exact
            // state.
            this.orgProfile = new Profile(this.profile);
            this.pinDefault = this.profile.Pin;
        }

        /// <summary>
        /// Opens an existing profile. Each enable flag is derived from whether the incoming profile
        /// carried a value, before any defaults are filled in.
        /// </summary>
        public SensorSettingsCustomVM(IBaseView view, Profile p) :
            base(view, false)
        {
            Sensor sensor = p.Sensor;
            this.sensor = p.Sensor;
            this.bleOnly = p.Type == ProfileType.BLE;
            this.init(view);
            
            // A null or empty PIN is replaced with the stored PIN for the BLE or VLP kind, written
            // into the caller's profile.
            if (string.IsNullOrEmpty(p.Pin))
            {
                p.Pin = DataManager.DefaultManager.GetSensorPin(this.bleOnly);
            }

            // UI Setting
            this.IsModeEnabled = p.PhotoCellMode.HasValue || (p.CalibrationFc.HasValue && sensor.AvailablePhotoCellModes == null);
            // These flags run before the defaults below, so a setting counts as enabled only if p
            // already had it. The mode flag on the line above also treats a calibration value
            // alone as enabled when the sensor lists no photocell modes. Each setter fires events,
            // but profile is still null here; this is harmless only because IsAutoCalibrateEnabled
            // is false, which short-circuits the PhotoCellMode read in
            // onPhotoCellModePropertyChanged.
            this.IsTimeDelayEnabled = p.OccupancyTimeDelay != null;

            this.IsTrimHighEnabled = p.TrimHigh != null;
            this.IsTrimLowEnabled = p.TrimLow != null;
            this.IsIdleUnitDimEnabled = p.DimToOfDelay != null;
            this.IsOnModeEnabled = p.OnMode != null;
            this.IsTestModeEnabled = p.TestMode != null;

            // Missing values are filled from sensor defaults so disabled controls still show
            // something. The Profile getter nulls them again for any setting whose flag is off.
            if (p.OccupancyTimeDelay == null)
            {
                p.OccupancyTimeDelay = sensor.DefaultOccupancyTimeDelay;
            }
            if (!p.TrimHigh.HasValue)
            {
                p.TrimHigh = sensor.DefaultDimmingRangeHigh;
            }
            if (!p.TrimLow.HasValue)
            {
                p.TrimLow = sensor.DefaultDimmingRangeLow;
            }
            if (p.DimToOfDelay == null)
            {
                p.DimToOfDelay = sensor.DefaultDimToOfDelay;
            }
            if (p.OnMode == null)
            {
                p.OnMode = sensor.DefaultOnMode;
            }
            if (p.TestMode == null)
            {
                // Test mode is defaulted to Enable rather than to a sensor default.
                p.TestMode = ZalviRen.VLP.Models.TestMode.Enable;
            }
            if (!p.PhotoCellMode.HasValue)
            {
                p.PhotoCellMode = sensor.DefaultPhotoCellMode;
            }
            if (!p.CalibrationFc.HasValue)
            {
                p.CalibrationFc = sensor.DefaultPhotoCellSetPoint1;
            }
            if (!p.CalibrationFcDarkness.HasValue)
            {
                p.CalibrationFcDarkness = sensor.DefaultPhotoCellSetPoint2;
            }

            // p itself, now holding the defaults, becomes the reset snapshot, and edits go to a
            // separate copy.
            this.orgProfile = p;
            this.profile = new Profile(p);
            // Assigned only after profile exists, because the setter writes CalibrationMode into
            // profile and may trigger reads of PhotoCellMode.
            this.IsAutoCalibrateEnabled = p.CalibrationMode == CalibrationMode.Auto;
            this.pinDefault = this.profile.Pin;
        }

        /// <summary>
        /// Shared by both constructors and run before profile is set, so nothing here may touch the
        /// profile.
        /// </summary>
        private void init(IBaseView view)
        {
            is320dpDevice = DependencyService.Get<IConfig>().DeviceWidth <= 320;
            // Helper loader used only to upload the settings order; errors from it are shown as a
            // dialog.
            saveLoader = new SaveOrderLoader(this, view, true);
            // Routes edit-mode reorder and show/hide actions to moveCallback and
            // visibilityCallback.
            OrderCommand = new OrderCommand(moveCallback, visibilityCallback);
            // Registers with the broadcast manager so OnBroadcastReceived can flag a reload.
            BroadcastManager.Instance.RegisterWeak(this);
        }

        /// <summary>
        /// Required PIN length: 3 for VLP and 6 for BLE. IsProgrammingEnabled compares the PIN
        /// length against it.
        /// </summary>
        private int getRequiredPinLength()
        {
            return !bleOnly ? 3 : 6;
        }

        /// <summary>
        /// Key that separates the VLP and BLE stored orders in every DataManager call about
        /// settings order and visibility.
        /// </summary>
        private int getSensorOrderType()
        {
            return !bleOnly ? SensorSettingsOrder.SENSOR_TYPE_VLP : SensorSettingsOrder.SENSOR_TYPE_BLE;
        }

        public SensorSettings EditContentPage { get; set; }

        /// <summary>
        /// Assigning a page starts a non-silent load. onLoadSuccess and checkEmptyContent
        /// dereference Page, so loading must begin only after it is set.
        /// </summary>
        public SensorSettingsCustom Page
        {
            get => page;
            set
            {
                page = value;
                LoadDataAsync(false);
            }
        }

        public List<UIReorderElement> UIElements { get; set; }

        public OrderCommand OrderCommand { get; private set; }

        /// <summary>
        /// On devices 320 wide or narrower, a fixed narrower title width replaces
        /// SettingsBaseItem.DEFAULT_TITLE_WIDTH.
        /// </summary>
        public int UITestModeTitleWidth
        {
            get => is320dpDevice ? 68 : SettingsBaseItem.DEFAULT_TITLE_WIDTH;
        }

        public int UITimeDelayTitleWidth
        {
            get => is320dpDevice ? 90 : SettingsBaseItem.DEFAULT_TITLE_WIDTH;
        }

        public int UIDimToOfTimeDelayTitleWidth
        {
            get => is320dpDevice ? 80 : SettingsBaseItem.DEFAULT_TITLE_WIDTH;
        }

        /// <summary>
        /// When true, isUiVisible and isAddedOnUi return true for every setting regardless of its
        /// stored visibility or edit mode.
        /// </summary>
        public bool AllSettingsVisible { get; set; }

        /// <summary>
        /// Test mode is dimmed while automatic calibration is on, independent of the other options.
        /// </summary>
        public ViewState IsTestModeUiVisible
        {
            get => convUiVisible(!IsAutoCalibrateEnabled && isUiVisible(testingSetting), testingSetting);
        }

        /// <summary>
        /// Occupancy and the dimming controls below need both test mode and auto calibration off
        /// (AreAllOptionsUiVisible).
        /// </summary>
        public ViewState IsOccupancyUiVisible
        {
            get => convUiVisible(AreAllOptionsUiVisible && isUiVisible(occupancySetting), occupancySetting);
        }

        public ViewState IsDimminRangeUiVisible
        {
            get => convUiVisible(AreAllOptionsUiVisible && isUiVisible(trimSetting), trimSetting);
        }

        public ViewState IsDimmingOnModeUiVisible
        {
            get => convUiVisible(AreAllOptionsUiVisible && isUiVisible(dimmingOnModeSetting), dimmingOnModeSetting);
        }

        public ViewState IsDimmingDimToOfDelayUiVisible
        {
            get => convUiVisible(AreAllOptionsUiVisible && isUiVisible(dimmingDimToOfTimeDelaySetting), dimmingDimToOfTimeDelaySetting);
        }

        /// <summary>
        /// Also requires photocell mode enabled and a mode other than Disabled; a null
        /// PhotoCellMode passes that last check.
        /// </summary>
        public ViewState IsPhotocellAutoCalibrateUiVisible
        {
            get => convUiVisible(!IsTestModeEnabled && isUiVisible(photocellSetting) && IsModeEnabled && PhotoCellMode != ZalviRen.VLP.Models.PhotoCellMode.Disabled, photocellSetting);
        }

        public ViewState IsPhotocellOtherUiVisible
        {
            get => convUiVisible(!IsTestModeEnabled && isUiVisible(photocellSetting), photocellSetting);
        }

        private bool AreAllOptionsUiVisible
        {
            get => !IsTestModeEnabled && !IsAutoCalibrateEnabled;
        }

        /// <summary>
        /// Checks are ordered: a setting hidden by the user is dimmed first, then edit mode
        /// disables without dimming, and only then does the computed flag decide. For example, with
        /// a visible occupancy setting, no edit mode and test mode on, AreAllOptionsUiVisible is
        /// false, giving DisabledDimmedOverrideAll.
        /// </summary>
        private ViewState convUiVisible(bool visible, SensorSetting setting)
        {
            if (!isUiVisible(setting))
            {
                return ViewState.DisabledDimmedOverrideAll;
            }
            else
            {
                if (IsEditModeEnabled)
                {
                    return ViewState.DisabledOverrideAll;
                }
                else
                {
                    return visible ? ViewState.Enabled : ViewState.DisabledDimmedOverrideAll;
                }
            }
        }

        // Sensor default settings
        public bool IsPinSupported
        {
            get => true;
        }

        /// <summary>
        /// Support combines a sensor capability with isAddedOnUi, so a hidden setting still counts
        /// while edit mode is on. A null list yields a null Count, and null &gt; 0 is false.
        /// </summary>
        public bool IsOccupancyTimeDelaySupported
        {
            get => sensor.AvailableOccupancyTimeDelays?.Count > 0 && isAddedOnUi(occupancySetting);
        }

        public bool IsDimmingRangeSupported
        {
            get => sensor.DimmingRangeSupport && isAddedOnUi(trimSetting);
        }

        public bool IsDimToOfDelaySupported
        {
            get => sensor.AvailableDimToOfDelays?.Count > 0 && isAddedOnUi(dimmingDimToOfTimeDelaySetting);
        }

        public bool IsOnModeSupported
        {
            get => sensor.AvailableOnModes?.Count > 0 && isAddedOnUi(dimmingOnModeSetting);
        }

        /// <summary>
        /// Unlike the other support checks, photocell modes are not tied to whether the photocell
        /// setting is shown.
        /// </summary>
        public bool IsPhotoCellModesSupported
        {
            get => sensor.AvailablePhotoCellModes?.Count > 0;
        }

        /// <summary>
        /// Dual mode needs both setpoint lists to be non-empty; it also controls whether the
        /// Profile getter trims calibration values by mode.
        /// </summary>
        public bool IsDualPhotoCellModeSupported
        {
            get =>
                sensor.AvailablePhotoCellSetPoints1?.Count > 0
                    && sensor.AvailablePhotoCellSetPoints2?.Count > 0;
        }

        public bool IsAutomaticSetpointCalibrationSupported
        {
            get => sensor.SupportsAutomaticSetpointCalibration;
        }

        public bool IsTestModeSupported
        {
            get => sensor.SupportsTestMode && isAddedOnUi(testingSetting);
        }

        public bool IsPhotocellSupported
        {
            get => isAddedOnUi(photocellSetting);
        }

        public double MinDimmingRangeLow
        {
            get => sensor.MinDimmingRangeLow;
        }

        public double MinDimmingRangeHigh
        {
            get => sensor.MinDimmingRangeHigh;
        }

        /// <summary>
        /// Each of these pickers returns a new List&lt;object&gt; on every call, or null when the
        /// sensor offers no list.
        /// </summary>
        public List<object> OccupancyTimeDelays
        {
            get =>
                sensor?.AvailableOccupancyTimeDelays == null
                    ? null
                    : new List<object>(sensor.AvailableOccupancyTimeDelays);
        }

        public List<object> DimToOfDelays
        {
            get =>
                sensor?.AvailableDimToOfDelays == null
                    ? null
                    : new List<object>(sensor.AvailableDimToOfDelays);
        }

        public List<object> OnModeValues
        {
            get =>
                sensor?.AvailableOnModes == null
                    ? null
                    : new List<object>(sensor.AvailableOnModes);
        }

        public List<object> PhotoCellModes
        {
            get =>
                sensor.AvailablePhotoCellModes == null
                    ? null
                    : sensor.AvailablePhotoCellModes.Cast<object>().ToList();
        }

        public List<object> SetpointValues1
        {
            get =>
                sensor.AvailablePhotoCellSetPoints1 == null
                    ? null
                    : sensor.AvailablePhotoCellSetPoints1.Cast<object>().ToList();
        }

        public List<object> SetpointValues2
        {
            get =>
                sensor.AvailablePhotoCellSetPoints2 == null
                    ? null
                    : sensor.AvailablePhotoCellSetPoints2.Cast<object>().ToList();
        }

        /// <summary>
        /// Test mode choices come from shared SensorsData rather than from the sensor.
        /// </summary>
        public List<object> TestModeValues
        {
            get => SensorsData.Instance.TestModes.Cast<object>().ToList();
        }

        /// <summary>
        /// Backing flags read directly by the Profile getter and written directly by
        /// ResetToDefault, which skips the setters' notifications.
        /// </summary>
        private bool testModeEnabled;
        private bool timeDelayEnabled;
        private bool trimHighEnabled;
        private bool trimLowEnabled;
        private bool idleUnitDimEnabled;
        private bool onModeEnabled;
        private bool modeEnabled;
        private bool autoCalibrateEnabled;

        /// <summary>
        /// Test mode gates most other controls, so every visibility state is re-announced as well.
        /// </summary>
        public bool IsTestModeEnabled
        {
            get { return testModeEnabled; }
            set
            {
                testModeEnabled = value;
                OptionsChangedEvent?.Invoke();
                onPropertyChanged(nameof(IsTestModeEnabled));
                onUiVisiblePropertyChanged();
            }
        }

        public bool IsTimeDelayEnabled
        {
            get { return timeDelayEnabled; }
            set
            {
                timeDelayEnabled = value;
                onPropertyChanged(nameof(IsTimeDelayEnabled));
                OptionsChangedEvent?.Invoke();

            }
        }

        public bool IsTrimHighEnabled
        {
            get { return trimHighEnabled; }
            set
            {
                trimHighEnabled = value;
                OptionsChangedEvent?.Invoke();
                onPropertyChanged(nameof(IsTrimHighEnabled));

            }
        }

        public bool IsTrimLowEnabled
        {
            get { return trimLowEnabled; }
            set
            {
                trimLowEnabled = value;
                onPropertyChanged(nameof(IsTrimLowEnabled));
                OptionsChangedEvent?.Invoke();

            }
        }

        public bool IsIdleUnitDimEnabled
        {
            get { return idleUnitDimEnabled; }
            set
            {
                idleUnitDimEnabled = value;
                onPropertyChanged(nameof(IsIdleUnitDimEnabled));
                OptionsChangedEvent?.Invoke();
            }
        }

        public bool IsOnModeEnabled
        {
            get { return onModeEnabled; }
            set
            {
                onModeEnabled = value;
                OptionsChangedEvent?.Invoke();
                onPropertyChanged(nameof(IsOnModeEnabled));
            }
        }

        public bool IsModeEnabled
        {
            get { return modeEnabled; }
            set
            {
                modeEnabled = value;
                onPropertyChanged(nameof(IsModeEnabled));
                OptionsChangedEvent?.Invoke();
            }
        }

        /// <summary>
        /// Mirrors the flag into profile.CalibrationMode when a profile exists.
        /// onPhotoCellModePropertyChanged may immediately switch it back: setting true while the
        /// mode is Disabled re-enters this setter with false, which completes first, and then the
        /// outer call still raises OptionsChangedEvent, leaving the final state false.
        /// </summary>
        public bool IsAutoCalibrateEnabled
        {
            get { return autoCalibrateEnabled; }
            set
            {
                autoCalibrateEnabled = value;
                if (profile != null)
                {
                    if (value)
                    {
                        profile.CalibrationMode = CalibrationMode.Auto;
                    }
                    else
                    {
                        profile.CalibrationMode = CalibrationMode.Manual;
                    }
                }
                onPropertyChanged(nameof(IsAutoCalibrateEnabled));
                onUiVisiblePropertyChanged();
                onPhotoCellModePropertyChanged();
                OptionsChangedEvent?.Invoke();
            }
        }

        /// <summary>
        /// Example: a VLP PIN "123" has length 3 and returns true. A null PIN gives a null length,
        /// which never equals the required length.
        /// </summary>
        public bool IsProgrammingEnabled
        {
            get => profile.Pin?.Length == getRequiredPinLength();
        }

        // Profile

        public string Name
        {
            get => profile.Name;
            set => profile.Name = value;
        }

        /// <summary>
        /// A null trim reads as 0. Lowering high below low drags low down: with low 40, setting
        /// high 30 makes low 30. The TrimLow setter then sees 30 &gt; 30 as false, so the two do
        /// not loop. Only the adjusted partner gets a change notification.
        /// </summary>
        public double TrimHigh
        {
            get => profile.TrimHigh == null ? 0 : (double)profile.TrimHigh;

            set
            {
                profile.TrimHigh = value;
                if (value < TrimLow)
                {
                    TrimLow = value;
                    onPropertyChanged(nameof(TrimLow));
                }
            }
        }

        public double TrimLow
        {
            get => profile.TrimLow == null ? 0 : (double)profile.TrimLow;

            set
            {
                profile.TrimLow = value;
                if (value > TrimHigh)
                {
                    TrimHigh = value;
                    onPropertyChanged(nameof(TrimHigh));
                }
            }
        }

        /// <summary>
        /// Write-only; PinDefault supplies the initial text. A changed PIN is also stored through
        /// DataManager for this sensor kind, which is where the first constructor reads it from.
        /// </summary>
        public string Pin
        {
            set
            {
                if (profile.Pin != value)
                {
                    profile.Pin = value;
                    DataManager.DefaultManager.SetSensorPin(bleOnly, value);
                    OptionsChangedEvent?.Invoke();
                }

            }
        }

        /// <summary>
        /// Null becomes an empty string for binding.
        /// </summary>
        public string PinDefault
        {
            get => pinDefault == null ? "" : pinDefault;
        }

        public OnMode OnMode
        {
            get => profile.OnMode;
            set => profile.OnMode = value;
        }

        public TestMode TestMode
        {
            get => profile.TestMode;
            set => profile.TestMode = value;
        }

        public TimeDelay OccupancyTimeDelay
        {
            get => profile.OccupancyTimeDelay;
            set => profile.OccupancyTimeDelay = value;
        }

        public TimeDelay DimToOfDelay
        {
            get => profile.DimToOfDelay;
            set => profile.DimToOfDelay = value;
        }

        /// <summary>
        /// A mode change re-evaluates calibration availability and may switch off automatic
        /// calibration when the new mode is Disabled.
        /// </summary>
        public PhotoCellMode? PhotoCellMode
        {
            get => profile.PhotoCellMode;
            set
            {
                profile.PhotoCellMode = value;
                onPhotoCellModePropertyChanged();
            }
        }

        public double? PhotoCellCalibrationFc
        {
            get => profile.CalibrationFc;
            set => profile.CalibrationFc = value;
        }

        public double? PhotoCellCalibrationFcDarkness
        {
            get => profile.CalibrationFcDarkness;
            set => profile.CalibrationFcDarkness = value;
        }

        /// <summary>
        /// Available only with photocell mode on and manual calibration. When the sensor lists
        /// modes, only OnOffPlusAdc qualifies; without a mode list it is always available.
        /// </summary>
        public bool PhotoCellCalibrationSettingsDaylightAvailable
        {
            get
            {
                if (IsModeEnabled && !IsAutoCalibrateEnabled)
                {
                    return IsPhotoCellModesSupported
                        ? PhotoCellMode == ZalviRen.VLP.Models.PhotoCellMode.OnOffPlusAdc
                        : true;
                }
                return false;
            }
        }

        /// <summary>
        /// Same gate as daylight, but InhibitOnly also qualifies.
        /// </summary>
        public bool PhotoCellCalibrationSettingsDarknessAvailable
        {
            get
            {
                if (IsModeEnabled && !IsAutoCalibrateEnabled)
                {
                    return IsPhotoCellModesSupported
                        ? (PhotoCellMode == ZalviRen.VLP.Models.PhotoCellMode.OnOffPlusAdc
                            || PhotoCellMode == ZalviRen.VLP.Models.PhotoCellMode.InhibitOnly)
                        : true;
                }
                return false;
            }
        }

        /// <summary>
        /// Any mode except Disabled qualifies, including a null mode.
        /// </summary>
        public bool PhotoCellCalibrationSettingsAvailable
        {
            get
            {
                if (IsModeEnabled && !IsAutoCalibrateEnabled)
                {
                    return IsPhotoCellModesSupported
                        ? PhotoCellMode != ZalviRen.VLP.Models.PhotoCellMode.Disabled
                        : true;
                }
                return false;
            }
        }

        /// <summary>
        /// Changing IsModeEnabled cascades into the photocell-dependent properties. The cascade
        /// raises only other names, so it does not loop back here.
        /// </summary>
        private void onPropertyChanged(string propertyName)
        {
            if (propertyName == nameof(IsModeEnabled))
            {
                onPhotoCellModePropertyChanged();
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises the availability notifications first. It then turns off auto calibration if
        /// photocell mode is off or Disabled; that setter calls back here with the flag already
        /// false, so the condition fails on re-entry. The auto-calibrate visibility is raised last.
        /// </summary>
        private void onPhotoCellModePropertyChanged()
        {
            onPropertyChanged(nameof(PhotoCellCalibrationSettingsAvailable));
            onPropertyChanged(nameof(PhotoCellCalibrationSettingsDaylightAvailable));
            onPropertyChanged(nameof(PhotoCellCalibrationSettingsDarknessAvailable));
            if (IsAutoCalibrateEnabled && (!IsModeEnabled || PhotoCellMode == ZalviRen.VLP.Models.PhotoCellMode.Disabled))
            {
                IsAutoCalibrateEnabled = false;
            }
            onPropertyChanged(nameof(IsPhotocellAutoCalibrateUiVisible));
        }

        private void onUiVisiblePropertyChanged()
        {
            onPropertyChanged(nameof(IsTestModeUiVisible));
            onPropertyChanged(nameof(IsOccupancyUiVisible));
            onPropertyChanged(nameof(IsDimminRangeUiVisible));
            onPropertyChanged(nameof(IsDimmingOnModeUiVisible));
            onPropertyChanged(nameof(IsDimmingDimToOfDelayUiVisible));
            onPropertyChanged(nameof(IsPhotocellAutoCalibrateUiVisible));
            onPropertyChanged(nameof(IsPhotocellOtherUiVisible));
        }

        /// <summary>
        /// Restores a copy of the snapshot and clears backing fields directly, so no
        /// OptionsChangedEvent fires and profile.CalibrationMode keeps the snapshot's value. An
        /// empty property name tells listeners that all properties changed.
        /// </summary>
        public void ResetToDefault()
        {
            Page?.ResetPin();
            profile = new Profile(orgProfile);
            timeDelayEnabled = false;
            trimHighEnabled = false;
            trimLowEnabled = false;
            idleUnitDimEnabled = false;
            onModeEnabled = false;
            testModeEnabled = false;
            modeEnabled = false;
            autoCalibrateEnabled = false;

            onPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Re-evaluates the empty-content view whenever the page becomes selected.
        /// </summary>
        public void OnPageSelected()
        {
            checkEmptyContent();
        }

        /// <summary>
        /// Returns a filtered copy for saving: each optional field is nulled unless its flag is on.
        /// Test mode or auto calibration also nulls every timing and dimming field. Example: with
        /// test mode and the time delay both enabled, OccupancyTimeDelay is null, TestMode is kept,
        /// and all photocell fields are null.
        /// </summary>
        public Profile Profile
        {
            get
            {
                Profile p = new Profile(profile);
                bool disabledTiming = testModeEnabled || autoCalibrateEnabled;
                if (!testModeEnabled)
                {
                    p.TestMode = null;
                }
                if (!timeDelayEnabled || disabledTiming)
                {
                    p.OccupancyTimeDelay = null;
                }
                if (!trimHighEnabled || disabledTiming)
                {
                    p.TrimHigh = null;
                }
                if (!trimLowEnabled || disabledTiming)
                {
                    p.TrimLow = null;
                }
                if (!idleUnitDimEnabled || disabledTiming)
                {
                    p.DimToOfDelay = null;
                }
                if (!onModeEnabled || disabledTiming)
                {
                    p.OnMode = null;
                }
                if (!modeEnabled || testModeEnabled)
                {
                    p.PhotoCellMode = null;
                    p.CalibrationFc = null;
                    p.CalibrationFcDarkness = null;
                }
                else if (IsDualPhotoCellModeSupported)
                {
                    if (!PhotoCellCalibrationSettingsDaylightAvailable)
                    {
                        p.CalibrationFc = null;
                    }
                    if (!PhotoCellCalibrationSettingsDarknessAvailable)
                    {
                        p.CalibrationFcDarkness = null;
                    }
                }
                if (p.PhotoCellMode == ZalviRen.VLP.Models.PhotoCellMode.Disabled || testModeEnabled)
                {
                    p.CalibrationFc = null;
                    p.CalibrationFcDarkness = null;
                }
                // CalibrationMode is always set from the backing flag, overriding whatever the
                // copy held.
                p.CalibrationMode = autoCalibrateEnabled ? CalibrationMode.Auto : CalibrationMode.Manual;
                return p;
            }
        }

        /// <summary>
        /// Becomes true only on a load whose elements differ from the current UIElements, and is
        /// never reset.
        /// </summary>
        public bool IsLoaded{ get; private set; }

        protected override bool IsEmptyResult(List<SensorSetting> result) => result.Count == 0;

        /// <summary>
        /// A non-silent load asks DataManager to refresh rather than just return stored settings.
        /// </summary>
        protected override async Task<List<SensorSetting>> loadDataAsyncImpl(bool silentUpdate)
        {
            return await DataManager.DefaultManager.GetSensorSettingsAsync(sensor.Id, getSensorOrderType(), !silentUpdate);
        }

        /// <summary>
        /// An unchanged list only re-checks the empty view. Otherwise each setting is captured by
        /// type (a later duplicate overwrites an earlier one, and unlisted types are ignored),
        /// UIElements is rebuilt, Page renders the list and the toolbar is set up. Page must be
        /// non-null here.
        /// </summary>
        protected override void onLoadSuccess(List<SensorSetting> result)
        {
            if (ReorderUtils.CheckIfSameUIReorderElements(result, UIElements))
            {
                checkEmptyContent();
                return;
            }
            IsLoaded = true;

            foreach (SensorSetting sensorSetting in result)
            {
                switch (sensorSetting.Type)
                {
                    case SensorSettingType.Pin:
                        pinModeSetting = sensorSetting;
                        break;
                    case SensorSettingType.Testing:
                        testingSetting = sensorSetting;
                        break;
                    case SensorSettingType.Occupancy:
                        occupancySetting = sensorSetting;
                        break;
                    case SensorSettingType.Trim:
                        trimSetting = sensorSetting;
                        break;
                    case SensorSettingType.DimmingOnMode:
                        dimmingOnModeSetting = sensorSetting;
                        break;
                    case SensorSettingType.DimmingDimToOfTimeDelay:
                        dimmingDimToOfTimeDelaySetting = sensorSetting;
                        break;
                    case SensorSettingType.Photocell:
                        photocellSetting = sensorSetting;
                        break;
                }
            }
            UIElements = new List<UIReorderElement>(result);
            Page.ShowSettings(result, bleOnly);
            checkEmptyContent();
            EditContentPage?.SetupToolbar();
        }

        /// <summary>
        /// In edit mode, messages are always hidden. Otherwise the first visible child hides them,
        /// and the empty view shows only when none is visible. Every child of Page must be a
        /// UIReorderElement or the cast throws.
        /// </summary>
        private void checkEmptyContent()
        {
            if (EditMode.Instance.IsSensorSettingsEditEnabled)
            {
                hideAllMessages();
                return;
            }
            foreach (View view in Page.Children)
            {
                if (((UIReorderElement)view).UIIsVisible)
                {
                    hideAllMessages();
                    return;
                }
            }
            showEmptyView();
        }

        /// <summary>
        /// Edit mode feeds convUiVisible and isAddedOnUi, so every visibility and support property
        /// is re-announced.
        /// </summary>
        public void onEditModeEnabledChanged()
        {
            onUiVisiblePropertyChanged();
            onPropertyChanged(nameof(IsPinSupported));
            onPropertyChanged(nameof(IsTestModeSupported));
            onPropertyChanged(nameof(IsOccupancyTimeDelaySupported));
            onPropertyChanged(nameof(IsDimmingRangeSupported));
            onPropertyChanged(nameof(IsDimToOfDelaySupported));
            onPropertyChanged(nameof(IsOnModeSupported));
            onPropertyChanged(nameof(IsPhotocellSupported));
            onPropertyChanged(nameof(IsEditModeEnabled));

            checkEmptyContent();
        }

        public bool IsEditModeEnabled
        {
            get => EditMode.Instance.IsSensorSettingsEditEnabled;
        }

        /// <summary>
        /// Uploads the order through SaveOrderLoader, which closes edit mode on success.
        /// </summary>
        public void onEditModeSaveClicked()
        {
            saveLoader.LoadDataAsync(false);
        }

        /// <summary>
        /// Persists the move, then applies the same index move to Page.Children and UIElements so
        /// both stay aligned. Example from 0 to 2: the view at 0 is removed, the rest shift down,
        /// and it is reinserted at 2, so index 0 now holds the former item 1. Both positions'
        /// reordering controls are notified after the move.
        /// </summary>
        private void moveCallback(int from, int to)
        {
            DataManager.DefaultManager.MoveSensorSetting(sensor.Id, getSensorOrderType(), from, to);
            IList<View> children = Page.Children;
            View temp = children[from];
            children.RemoveAt(from);
            children.Insert(to, temp);
            ReorderUtils.Move(from, to, UIElements);
            onPropertyChanged(nameof(UIElements));
            EditContentPage.ChangeEditModeToSave();
            (children[from] as BaseSensorSetting).ReorderingControls.NotifyChange();
            (children[to] as BaseSensorSetting).ReorderingControls.NotifyChange();
        }

        /// <summary>
        /// Hiding a setting first clears its enable flags, so the Profile getter omits it. The
        /// hidden state is then persisted and applied to the views and UIElements at the same
        /// position, before visibility states are refreshed.
        /// </summary>
        private void visibilityCallback(int pos, bool visible)
        {
            if (!visible)
            {
                turnOfElement(UIElements[pos]);
            }

            DataManager.DefaultManager.SetSensorSettingVisibility(sensor.Id, getSensorOrderType(), pos, visible);
            ReorderUtils.SetVisibilityViews(pos, visible, Page.Children);
            ReorderUtils.SetVisibility(pos, visible, UIElements);
            onPropertyChanged(nameof(UIElements));
            onUiVisiblePropertyChanged();
            EditContentPage.ChangeEditModeToSave();
        }

        /// <summary>
        /// Elements are cast to SensorSetting. Pin has no enable flag to clear. For Photocell,
        /// clearing the mode already switches auto calibration off through
        /// onPhotoCellModePropertyChanged when it was on, and the explicit assignment then re-runs
        /// that setter.
        /// </summary>
        private void turnOfElement(UIReorderElement uIReorderElement)
        {
            switch (((SensorSetting)uIReorderElement).Type)
            {
                case SensorSettingType.Pin:
                    break;
                case SensorSettingType.Testing:
                    IsTestModeEnabled = false;
                    break;
                case SensorSettingType.Occupancy:
                    IsTimeDelayEnabled = false;
                    break;
                case SensorSettingType.Trim:
                    IsTrimLowEnabled = false;
                    IsTrimHighEnabled = false;
                    break;
                case SensorSettingType.DimmingOnMode:
                    IsOnModeEnabled = false;
                    break;
                case SensorSettingType.DimmingDimToOfTimeDelay:
                    IsIdleUnitDimEnabled = false;
                    break;
                case SensorSettingType.Photocell:
                    IsModeEnabled = false;
                    IsAutoCalibrateEnabled = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Also requires a Page, because a successful reload renders into it.
        /// </summary>
        protected override bool shouldRefreshDirtyData()
        {
            return base.shouldRefreshDirtyData() && Page != null;
        }

        /// <summary>
        /// Null counts as visible, so settings absent from the loaded list are never dimmed for
        /// being hidden.
        /// </summary>
        private bool isUiVisible(SensorSetting setting)
        {
            if(AllSettingsVisible) { return true; }
            return setting == null || setting.UIIsVisible;
        }

        /// <summary>
        /// Like isUiVisible, but edit mode also counts a hidden setting as added, so its controls
        /// remain available there.
        /// </summary>
        private bool isAddedOnUi(SensorSetting setting)
        {
            if (AllSettingsVisible) { return true; }
            return setting == null || setting.UIIsVisible || EditMode.Instance.IsSensorSettingsEditEnabled;
        }

        /// <summary>
        /// Only this exact message marks data dirty; the base class decides when to reload.
        /// </summary>
        public void OnBroadcastReceived(string message)
        {
            if (message == "sensors_settings_order_changes")
            {
                IsDataDirty = true;
            }
        }

        /// <summary>
        /// Reuses the base loader's lifecycle for a single upload. IsEmptyResult is always false,
        /// so the null result counts as success and closes edit mode.
        /// </summary>
        private class SaveOrderLoader : BaseDataLoadVM<object>
        {
            SensorSettingsCustomVM vm;

            public SaveOrderLoader(SensorSettingsCustomVM vm, IBaseView view, bool dialogOnError) : base(view, dialogOnError)
            {
                this.vm = vm;
            }

            protected override bool IsEmptyResult(object result) => false;

            protected override async Task<object> loadDataAsyncImpl(bool silentUpdate)
            {
                // Uploads the current order for this sensor and kind through DataManager; nothing
                // meaningful is returned.
                await DataManager.DefaultManager.SaveSensorSettingsOrderToAzure(vm.sensor.Id, vm.getSensorOrderType());
                return null;
            }

            protected override void onLoadSuccess(object result)
            {
                vm.EditContentPage?.CloseEditMode();
            }
        }
    }
}
