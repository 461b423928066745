/*
 * Holds one sensor model: a fixed description of what it supports, plus list state that changes.
 * The description covers occupancy and dim-to-off delays, photocell modes and set points, the
 * dimming range and on modes, most as a list of choices with a default. Only the UI properties can
 * be set after construction. Each of their setters stores the value and raises PropertyChanged
 * with its own name, so a list bound to the sensor redraws the row when it is moved, hidden, or
 * becomes the first or last item.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace ZalviRen.VLP.Models
{
    /// <summary>
    /// One sensor model with its fixed properties, built by SensorBuilder. Only the list
    /// position and visibility change after construction, and they raise PropertyChanged so a
    /// bound list updates.
    /// </summary>
    public class Sensor : UIReorderElement, INotifyPropertyChanged
    {
        /// <summary>
        /// Parameters are in the order SensorBuilder.Build passes them. The order passed in
        /// becomes the initial UIOrder.
        /// </summary>
        public Sensor(int id, int uiOrder, string name, string description, string image,
            bool isBle, bool isVpl, bool isPhotoCellOnly, bool supportsAutomaticSetpointCalibration,
            bool supportsTestMode, bool gdh,
            List<TimeDelay> availableOccupancyTimeDelays, TimeDelay defaultOccupancyTimeDelay,
            List<PhotoCellMode> availablePhotoCellModes, PhotoCellMode? defaultPhotoCellMode,
            bool dimmingRangeSupport, double defaultDimmingRangeLow, double defaultDimmingRangeHigh,
            double minDimmingRangeLow, double minDimmingRangeHigh,
            List<TimeDelay> availableDimToOfDelays, TimeDelay defaultDimToOfDelay,
            List<OnMode> availableOnModes, OnMode defaultOnMode,
            List<double> availablePhotoCellSetPoints1, double? defaultPhotoCellSetPoint1,
            List<double> availablePhotoCellSetPoints2, double? defaultPhotoCellSetPoint2)
        {
            Id = id;
            // This goes through the UIOrder setter, not the field, but PropertyChanged has no
            // handlers yet during construction, so nothing is notified.
            UIOrder = uiOrder;
            Name = name;
            Description = description;
            Image = image;
            IsBLE = isBle;
            IsPhotoCellOnly = isPhotoCellOnly;
            SupportsAutomaticSetpointCalibration = supportsAutomaticSetpointCalibration;
            SupportsTestMode = supportsTestMode;
            IsGDH = gdh;
            // The lists are stored by reference, not copied, so the caller and the sensor share
            // them; a later change to a passed list shows through the sensor.
            AvailableOccupancyTimeDelays = availableOccupancyTimeDelays;
            DefaultOccupancyTimeDelay = defaultOccupancyTimeDelay;
            AvailablePhotoCellModes = availablePhotoCellModes;
            // The photocell mode default and both set point defaults are nullable, so a sensor can
            // be built with no default for them; readers have to check for a value before using
            // them.
            DefaultPhotoCellMode = defaultPhotoCellMode;
            DimmingRangeSupport = dimmingRangeSupport;
            DefaultDimmingRangeLow = defaultDimmingRangeLow;
            DefaultDimmingRangeHigh = defaultDimmingRangeHigh;
            // The four dimming values are taken as given; nothing here checks them against each
            // other.
            MinDimmingRangeLow = minDimmingRangeLow;
            MinDimmingRangeHigh = minDimmingRangeHigh;
            AvailableDimToOfDelays = availableDimToOfDelays;
            DefaultDimToOfDelay = defaultDimToOfDelay;
            AvailableOnModes = availableOnModes;
            DefaultOnMode = defaultOnMode;
            AvailablePhotoCellSetPoints1 = availablePhotoCellSetPoints1;
            DefaultPhotoCellSetPoint1 = defaultPhotoCellSetPoint1;
            AvailablePhotoCellSetPoints2 = availablePhotoCellSetPoints2;
            DefaultPhotoCellSetPoint2 = defaultPhotoCellSetPoint2;
        }

        /// <summary>
        /// The private setters are used only by the constructor, so these values stay fixed once
        /// the sensor is built.
        /// </summary>
        public int Id { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string Image { get; private set; }

        public bool IsBLE { get; private set; }
        public bool IsPhotoCellOnly { get; private set; }
        public bool SupportsAutomaticSetpointCalibration { get; private set; }
        public bool SupportsTestMode { get; private set; }
        public bool IsGDH { get; private set; }

        public List<TimeDelay> AvailableOccupancyTimeDelays { get; private set; }
        public TimeDelay DefaultOccupancyTimeDelay { get; private set; }

        public List<PhotoCellMode> AvailablePhotoCellModes { get; private set; }
        public PhotoCellMode? DefaultPhotoCellMode { get; private set; }

        public bool DimmingRangeSupport { get; private set; }
        public double DefaultDimmingRangeLow { get; private set; }
        public double DefaultDimmingRangeHigh { get; private set; }
        public double MinDimmingRangeLow { get; private set; }
        public double MinDimmingRangeHigh { get; private set; }

        public List<TimeDelay> AvailableDimToOfDelays { get; private set; }
        public TimeDelay DefaultDimToOfDelay { get; private set; }

        public List<OnMode> AvailableOnModes { get; private set; }
        public OnMode DefaultOnMode { get; private set; }

        public List<double> AvailablePhotoCellSetPoints1 { get; private set; }
        public double? DefaultPhotoCellSetPoint1 { get; private set; }

        public List<double> AvailablePhotoCellSetPoints2 { get; private set; }
        public double? DefaultPhotoCellSetPoint2 { get; private set; }

        private int uiOrder;
        /// <summary>
        /// The setter raises PropertyChanged on every set, even when the value is unchanged, so a
        /// reorder that rewrites every position notifies every row.
        /// </summary>
        public int UIOrder
        {
            get { return uiOrder; }
            set
            {
                uiOrder = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UIOrder)));
            }
        }

        /// <summary>
        /// Sensors start visible.
        /// </summary>
        private bool uiIsVisible = true;
        /// <summary>
        /// The setter follows the same pattern as UIOrder: it always notifies, so the list can hide
        /// or show the row at once.
        /// </summary>
        public bool UIIsVisible
        {
            get { return uiIsVisible; }
            set
            {
                uiIsVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UIIsVisible)));
            }
        }

        /// <summary>
        /// Both edge flags start false, and nothing in this class derives them from UIOrder; the
        /// code that arranges the list has to set them after each move, or rows keep their old
        /// flags.
        /// </summary>
        private bool uiIsFirstItem;
        public bool UIIsFirstItem
        {
            get { return uiIsFirstItem; }
            set
            {
                uiIsFirstItem = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UIIsFirstItem)));
            }
        }

        private bool uiIsLastItem;
        public bool UIIsLastItem
        {
            get { return uiIsLastItem; }
            set
            {
                uiIsLastItem = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UIIsLastItem)));
            }
        }

        /// <summary>
        /// Every sensor can be hidden from the list.
        /// </summary>
        public bool UIAllowRemove { get { return true; } }

        /// <summary>
        /// Raised only by the four UI setters; the fixed properties never raise it, since they do
        /// not change after construction.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
