using System.ComponentModel;
using ZalviRen.VLP.Models;

namespace ZalviRen.VLP.ViewModels
{
    /// <summary>
    /// Read-only summary of a profile for the pages that show one. Each value has an "is set" flag
    /// (named Is...Supported or Is...Selected as the pages bind them) that is true only when the
    /// profile holds that value.
    /// </summary>
    public class BaseProfileVM : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public BaseProfileVM(Profile profile)
        {
            Profile = profile;
        }

        public Profile Profile { get; set; }

        public string Pin => Profile.Pin;
        public bool IsPinSet => !string.IsNullOrEmpty(Profile.Pin);

        public TestMode TestMode => Profile.TestMode;
        public bool IsTestModeSupported => Profile.TestMode != null;

        public TimeDelay OccupancyTimeDelay => Profile.OccupancyTimeDelay;
        public bool IsOccupancyTimeDelaySupported => Profile.OccupancyTimeDelay != null;

        public double? TrimHigh => Profile.TrimHigh;
        public double? TrimLow => Profile.TrimLow;
        public bool IsDimmingRangeHighSupported => Profile.TrimHigh.HasValue;
        public bool IsDimmingRangeLowSupported => Profile.TrimLow.HasValue;
        public bool IsDimmingRangeBothSupported => IsDimmingRangeHighSupported && IsDimmingRangeLowSupported;
        public bool IsDimmingAtLeastOneSupported => IsDimmingRangeHighSupported || IsDimmingRangeLowSupported;

        public TimeDelay DimToOfDelay => Profile.DimToOfDelay;
        public bool IsDimToOfDelaySupported => Profile.DimToOfDelay != null;

        public OnMode OnMode => Profile.OnMode;
        public bool IsOnModeSupported => Profile.OnMode != null;

        /// <summary>
        /// Not nullable, so that PhotoCellMode still names the enum in subclasses; read it only
        /// when IsPhotoCellModeSelected.
        /// </summary>
        public PhotoCellMode PhotoCellMode => Profile.PhotoCellMode.GetValueOrDefault();
        public bool IsPhotoCellModeSelected => Profile.PhotoCellMode.HasValue;

        /// <summary>
        /// With a darkness set point the first one is the daylight set point, otherwise the only
        /// set point.
        /// </summary>
        public bool IsCalibrationFcSelected => Profile.CalibrationFc.HasValue && !Profile.CalibrationFcDarkness.HasValue;
        public bool IsCalibrationDaylightFcSelected => Profile.CalibrationFc.HasValue && Profile.CalibrationFcDarkness.HasValue;
        public bool IsCalibrationDarknessFcSelected => Profile.CalibrationFcDarkness.HasValue;
        public bool IsCalibrationBothTimesSelected => IsCalibrationDaylightFcSelected;
        public bool IsPhotoCellModeAndFcSelected => IsPhotoCellModeSelected && (Profile.CalibrationFc.HasValue || IsCalibrationDarknessFcSelected);
        public bool IsAnyPhotoCellModesSelected => IsPhotoCellModeSelected || Profile.CalibrationFc.HasValue || IsCalibrationDarknessFcSelected;

        public string CalibrationFcFormatted => formatFc(Profile.CalibrationFc);
        public string CalibrationFcDarknessFormatted => formatFc(Profile.CalibrationFcDarkness);

        public bool IsAutoCalibrateMode => Profile.CalibrationMode == CalibrationMode.Auto;

        private static string formatFc(double? fc)
        {
            return fc.HasValue ? string.Format("{0} fc", fc.Value) : null;
        }
    }
}
