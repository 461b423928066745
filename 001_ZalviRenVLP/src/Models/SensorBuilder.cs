/*
 * Collects the settings of one sensor model through chained setters and turns them into a Sensor
 * in a single constructor call. The constructor fixes id, UI order and name. Every other setting
 * is optional, and each setter only stores its argument and returns the same builder, so calls can
 * be chained in any order. Build reads the fields at the moment it is called, so it can be called
 * more than once, and later setter calls affect only later builds.
 */
using System;
using System.Collections.Generic;

namespace ZalviRen.VLP.Models
{
    internal class SensorBuilder
    {
        private int id;
        private int uiOrder;
        private string name;
        private string description;
        private string image;

        private bool isBle;
        private bool isVpl;
        private bool isPhotoCellOnly;
        private bool supportsAutomaticSetpointCalibration;
        private bool supportsTestMode;
        private bool gdh;

        /// <summary>
        /// List fields keep the caller's list reference without copying it. Items added to or
        /// removed from that list before Build are seen by the Sensor built from it, and a list
        /// that is never set is passed as null.
        /// </summary>
        private List<TimeDelay> avOcTimeDelays;
        private TimeDelay defOcTimeDelay;

        /// <summary>
        /// Stays null until SetDefaultPhotoCellMode is called, so a sensor with no default mode
        /// reaches Sensor as null.
        /// </summary>
        private PhotoCellMode? defPhotoCellMode;

        private List<double> avPhotoCellSetPoints1;
        /// <summary>
        /// Stays null until SetDefaultPhotoCellSetPoint1 is called, so Build can pass "no default"
        /// distinctly from a default of 0. Setpoint 2 works the same way.
        /// </summary>
        private Double? defPhotoCellSetPoint1;

        private List<double> avPhotoCellSetPoints2;
        private Double? defPhotoCellSetPoint2;

        /// <summary>
        /// Unlike the nullable setpoints, these doubles are 0 when unset, so Build cannot tell a
        /// missing value from an explicit 0.
        /// </summary>
        private bool dimmingRangeSupport;
        private double defDimmingRangeLow;
        private double defDimmingRangeHigh;
        private double minDimmingRangeLow;
        private double minDimmingRangeHigh;

        private List<TimeDelay> avDimToOffDelays;
        private TimeDelay defDefaultDimToOffDelay;

        private OnMode defOnMode;

        /// <summary>
        /// Only id, UI order and name are required up front. Every other field keeps its C# default
        /// (null, false or 0) unless a setter is called before Build.
        /// </summary>
        public SensorBuilder(int id, int uiOrder, string name)
        {
            this.id = id;
            this.uiOrder = uiOrder;
            this.name = name;
        }

        public SensorBuilder SetDescription(string description)
        {
            this.description = description;
            return this;
        }

        public SensorBuilder SetImage(string image)
        {
            this.image = image;
            return this;
        }

        public SensorBuilder SetBLE(bool isBle)
        {
            this.isBle = isBle;
            return this;
        }

        public SensorBuilder SetVPL(bool isVpl)
        {
            this.isVpl = isVpl;
            return this;
        }

        public SensorBuilder SetPhotoCellOnly(bool isPhotoCellOnly)
        {
            this.isPhotoCellOnly = isPhotoCellOnly;
            return this;
        }

        public SensorBuilder SetSupportsAutomaticSetpointCalibration(bool supportsAutomaticSetpointCalibration)
        {
            this.supportsAutomaticSetpointCalibration = supportsAutomaticSetpointCalibration;
            return this;
        }

        public SensorBuilder SetAvailableOccupancyTimeDelays(List<TimeDelay> avOcTimeDelays)
        {
            this.avOcTimeDelays = avOcTimeDelays;
            return this;
        }

        public SensorBuilder SetDefaultOccupancyTimeDelay(TimeDelay defOcTimeDelay)
        {
            this.defOcTimeDelay = defOcTimeDelay;
            return this;
        }

        private List<PhotoCellMode> avPhotoCellModes;

        public SensorBuilder SetAvailablePhotoCellModes(List<PhotoCellMode> avPhotoCellModes)
        {
            this.avPhotoCellModes = avPhotoCellModes;
            return this;
        }

        public SensorBuilder SetDefaultPhotoCellMode(PhotoCellMode defPhotoCellMode)
        {
            this.defPhotoCellMode = defPhotoCellMode;
            return this;
        }

        public SensorBuilder SetAvailablePhotoCellSetPoints1(List<double> avPhotoCellSetPoints1)
        {

            this.avPhotoCellSetPoints1 = avPhotoCellSetPoints1;
            return this;
        }


        /// <summary>
        /// Takes a plain double and stores it in the nullable field, so once this is called the
        /// default cannot be put back to null through this builder.
        /// </summary>
        public SensorBuilder SetDefaultPhotoCellSetPoint1(double defPhotoCellSetPoint1)
        {
            this.defPhotoCellSetPoint1 = defPhotoCellSetPoint1;
            return this;
        }


        public SensorBuilder SetAvailablePhotoCellSetPoints2(List<double> avPhotoCellSetPoints2)
        {
            this.avPhotoCellSetPoints2 = avPhotoCellSetPoints2;
            return this;
        }


        public SensorBuilder SetDefaultPhotoCellSetPoint2(double defPhotoCellSetPoint2)
        {
            this.defPhotoCellSetPoint2 = defPhotoCellSetPoint2;
            return this;
        }


        /// <summary>
        /// Only stores the flag. The dimming-range values below are kept and passed to Sensor
        /// whether or not this is true.
        /// </summary>
        public SensorBuilder SetDimmingRangeSupport(bool supported)
        {
            dimmingRangeSupport = supported;
            return this;
        }

        public SensorBuilder SetDefaultDimmingRangeLow(double defDimmingRangeLow)
        {
            this.defDimmingRangeLow = defDimmingRangeLow;
            return this;
        }

        public SensorBuilder SetDefaultDimmingRangeHigh(double defDimmingRangeHigh)
        {
            this.defDimmingRangeHigh = defDimmingRangeHigh;
            return this;
        }

        public SensorBuilder SetMinDimmingRangeLow(double minDimmingRangeLow)
        {
            this.minDimmingRangeLow = minDimmingRangeLow;
            return this;
        }

        public SensorBuilder SetMinDimmingRangeHigh(double minDimmingRangeHigh)
        {
            this.minDimmingRangeHigh = minDimmingRangeHigh;
            return this;
        }

        public SensorBuilder SetAvailableDimToOffDelays(List<TimeDelay> avDimToOffDelays)
        {
            this.avDimToOffDelays = avDimToOffDelays;
            return this;
        }

        public SensorBuilder SetDefaultDimToOffDelay(TimeDelay defDefaultDimToOffDelay)
        {
            this.defDefaultDimToOffDelay = defDefaultDimToOffDelay;
            return this;
        }

        public SensorBuilder SetDefaultOnMode(OnMode defOnMode)
        {
            this.defOnMode = defOnMode;
            return this;
        }

        private List<OnMode> avOnModes;

        public SensorBuilder SetAvailableOnModes(List<OnMode> avOnModes)
        {
            this.avOnModes = avOnModes;
            return this;
        }

        public SensorBuilder SetSupportsTestMode(bool supportsTestMode)
        {
            this.supportsTestMode = supportsTestMode;
            return this;
        }

        public SensorBuilder SetGDH(bool gdh)
        {
            this.gdh = gdh;
            return this;
        }

        /// <summary>
        /// Arguments are positional and follow a different order from the field declarations: the
        /// two setpoint groups come last, after the on modes. The four dimming doubles (default
        /// low, default high, min low, min high) share one type, so swapping any of them here would
        /// still compile but give Sensor the wrong values. The builder is not reset afterwards.
        /// </summary>
        public Sensor Build()
        {
            return new Sensor(
                    id,
                    uiOrder,
                    name,
                    description,
                    image,
                    isBle,
                    isVpl,
                    isPhotoCellOnly,
                    supportsAutomaticSetpointCalibration,
                    supportsTestMode,
                    gdh,
                    avOcTimeDelays,
                    defOcTimeDelay,
                    avPhotoCellModes,
                    defPhotoCellMode,
                    dimmingRangeSupport,
                    defDimmingRangeLow,
                    defDimmingRangeHigh,
                    minDimmingRangeLow,
                    minDimmingRangeHigh,
                    avDimToOffDelays,
                    defDefaultDimToOffDelay,
                    avOnModes,
                    defOnMode,
                    avPhotoCellSetPoints1,
                    defPhotoCellSetPoint1,
                    avPhotoCellSetPoints2,
                    defPhotoCellSetPoint2
                 );
        }
    }
}
