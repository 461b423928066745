/*
 * Holds the app-wide catalogue of sensor models and the option lists they draw on: occupancy
 * delays, dim-to-off delays, photocell set points, on modes and test modes. A single lazily
 * created SensorsData builds those option lists first and then builds every Sensor from them with
 * SensorBuilder, so the sensor definitions can point at shared list objects. The Sensors list is
 * sorted by UI order and can be rebuilt, reordered, hidden or shown. A rebuild happens when
 * ShowAllSensors flips or when UpdateOrder gets an empty map, and a "sensors_data_changed"
 * broadcast goes out on the flip. Display strings picked in the UI are mapped back to option
 * objects by linear lookups. SensorSetting is a separate reorderable item that raises
 * PropertyChanged for each UI property it sets.
 */
using System.Collections.Generic;
using System.ComponentModel;
using ZalviRen.VLP.LightProtocol;
using ZalviRen.VLP.Utils;
using Xamarin.Forms;

namespace ZalviRen.VLP.Models
{
    /// <summary>
    /// Singleton catalogue; the private constructor means every caller shares the one object
    /// reached through Instance.
    /// </summary>
    public class SensorsData
    {
        /// <summary>
        /// Index into OccupancyTimeDelays, not a time value: position 4 is the entry built with
        /// 600000.
        /// </summary>
        private const int TIME_DELAY_TEN_MINUTES = 4;
        /// <summary>
        /// Index into DimToOffDelays: position 1 is the entry built with 0, while position 0 is the
        /// localized "never" entry.
        /// </summary>
        private const int TIME_DELAY_NONE = 1;

        private static SensorsData instance;

        /// <summary>
        /// Created on the first read; the static field stays null until the constructor has fully
        /// returned.
        /// </summary>
        public static SensorsData Instance { 
            get {
                if (instance == null) {
                    instance = new SensorsData();
                }
                return instance;
            }
        }

        public List<Sensor> Sensors { get; private set; }

        public List<TimeDelay> OccupancyTimeDelays { get; private set; }
        public List<TimeDelay> DimToOffDelays { get; private set; }
        public List<double> PhotoCellSetPoints { get; private set; }

        public List<OnMode> OnModes { get; private set; }
        public List<TestMode> TestModes { get; private set; }

        /// <summary>
        /// The option lists must exist before initSensors runs, because every sensor definition
        /// indexes into or passes along OccupancyTimeDelays, DimToOffDelays, PhotoCellSetPoints and
        /// OnModes.
        /// </summary>
        private SensorsData()
        {
            initTimeValues();
            initDimToOfDelays();
            initPhotoCellSetPoints();
            initOnModes();
            initTestModes();
            initSensors();
        }
        private void initOnModes() {
            OnModes = new List<OnMode>();
            // The second constructor argument matches each entry's position in the list, so
            // OnModes[0] is the Auto entry used as the default by both wall-mount sensors.
            OnModes.Add(new OnMode(1, 0, Strings.Localization.OnModeAuto));
            OnModes.Add(new OnMode(2, 1, Strings.Localization.OnModeManual));
        }
        private void initTestModes() {
            // Copied into a new list, so the catalogue's list is separate from the
            // TestMode.AllValues object itself.
            TestModes = new List<TestMode>(TestMode.AllValues);
        }

        private void initTimeValues()
        {
            OccupancyTimeDelays = new List<TimeDelay>();
            // Entries go up in steps of 150000 from 30000 to 1800000, and the second argument
            // always equals the entry's index (0 to 12).
            OccupancyTimeDelays.Add(new TimeDelay(1, 0, 30000));
            OccupancyTimeDelays.Add(new TimeDelay(2, 1, 150000));
            OccupancyTimeDelays.Add(new TimeDelay(3, 2, 300000));
            OccupancyTimeDelays.Add(new TimeDelay(4, 3, 450000));
            OccupancyTimeDelays.Add(new TimeDelay(5, 4, 600000));
            OccupancyTimeDelays.Add(new TimeDelay(6, 5, 750000));
            OccupancyTimeDelays.Add(new TimeDelay(7, 6, 900000));
            OccupancyTimeDelays.Add(new TimeDelay(8, 7, 1050000));
            OccupancyTimeDelays.Add(new TimeDelay(9, 8, 1200000));
            OccupancyTimeDelays.Add(new TimeDelay(10, 9, 1350000));
            OccupancyTimeDelays.Add(new TimeDelay(11, 10, 1500000));
            OccupancyTimeDelays.Add(new TimeDelay(12, 11, 1650000));
            OccupancyTimeDelays.Add(new TimeDelay(13, 12, 1800000));
        }

        private void initDimToOfDelays()
        {
            DimToOffDelays = new List<TimeDelay>();
            // The first argument doesn't follow list order (10, 1, 11, 2, ...), but the second
            // still equals the index; this one entry carries a localized label instead of a
            // number.
            DimToOffDelays.Add(new TimeDelay(10, 0, Strings.Localization.DimToOfDelayNever));
            DimToOffDelays.Add(new TimeDelay(1, 1, 0));
            DimToOffDelays.Add(new TimeDelay(11, 2, 30000));
            DimToOffDelays.Add(new TimeDelay(2, 3, 150000));
            DimToOffDelays.Add(new TimeDelay(3, 4, 300000));
            DimToOffDelays.Add(new TimeDelay(4, 5, 450000));
            DimToOffDelays.Add(new TimeDelay(5, 6, 600000));
            DimToOffDelays.Add(new TimeDelay(6, 7, 750000));
            DimToOffDelays.Add(new TimeDelay(7, 8, 900000));
            DimToOffDelays.Add(new TimeDelay(8, 9, 1050000));
            DimToOffDelays.Add(new TimeDelay(9, 10, 1200000));
        }

        private void initPhotoCellSetPoints()
        {
            List<double> setPoints = new List<double>();
            // values from 0.1 to 9.9
            for (double volume = 0.1; volume <= 9.9; volume += 0.1)
            {
                // Rounding the loop variable itself means each step adds 0.1 to an already rounded
                // value, so binary floating-point error doesn't pile up over the loop.
                volume = System.Math.Round(volume, 1);
                setPoints.Add(volume);
            }

            // values from 10 to 99
            for (int volume = 10; volume <= 99; volume++)
            {
                // The int is widened to double on Add, so the whole list stays one numeric type.
                setPoints.Add(volume);
            }


            // values from 110 to 200
            for (int volume = 110; volume <= 200; volume++)
            {
                // The list goes from 99 straight to 110; no values from 100 to 109 are added.
                setPoints.Add(volume);
            }

            // Assigned only after it is fully built; sensor definitions later filter or pass this
            // same list.
            PhotoCellSetPoints = setPoints;
        }

        /// <summary>
        /// Starts false, so the constructor's initSensors never reaches HiddenSensors.
        /// </summary>
        private bool _showAllSensors;
        public bool ShowAllSensors {
            get { return _showAllSensors; }
            // Only a real change does anything; setting the same value again neither rebuilds nor
            // broadcasts.
            set {
                if (value != _showAllSensors) {
                    _showAllSensors = value;
                    // Rebuilding creates new Sensor objects, so UIOrder and UIIsVisible values
                    // that UpdateOrder applied to the old objects are not carried over.
                    initSensors();
                    // Sent after the rebuild, so listeners that read Sensors see the new list.
                    BroadcastManager.Instance.SendMessage("sensors_data_changed");
                }
            }
        }

        /// <summary>
        /// Builds a new list and sensor on every read and is only used from initSensors when
        /// ShowAllSensors is true.
        /// </summary>
        List<Sensor> HiddenSensors {
            get {
                List<Sensor> hiddenSensors = new List<Sensor>();
                // Reads set points through the static instance field rather than this, which is
                // non-null only once the constructor has returned; that holds here because
                // ShowAllSensors can't be set to true before then.
                Sensor cmb= new SensorBuilder(12, 7, Strings.Localization.SensorNameBoxEndMount)
                    .SetDescription("CMB, CMRB Series")
                    .SetImage("sensor_cmb.png")
                    .SetBLE(false)
                    .SetVPL(true)
                    .SetPhotoCellOnly(true)
                    .SetSupportsAutomaticSetpointCalibration(true)
                    .SetDimmingRangeSupport(false)
                    .SetSupportsTestMode(false)
                    .SetDefaultPhotoCellSetPoint1(5)
                    .SetAvailablePhotoCellSetPoints1(instance.PhotoCellSetPoints)
                    .Build();
                hiddenSensors.Add(cmb);
                return hiddenSensors;
            }
        }

        /// <summary>
        /// Rebuilds Sensors from scratch in a fixed order and then sorts it, so the final order
        /// comes from the comparer, not from the order of the Add calls.
        /// </summary>
        private void initSensors()
        {
            Sensors = new List<Sensor>();

            //add haleon == LSX
            Sensor sensor = new SensorBuilder(0, 4, Strings.Localization.SensorNameIntegratedEndMount)
                .SetDescription("HALEON / LSX Series")
                .SetImage("sensor_haleon.png")
                .SetBLE(true)
                .SetVPL(true)
                .SetPhotoCellOnly(false)
                .SetSupportsAutomaticSetpointCalibration(true)
                .SetSupportsTestMode(true)
                .SetAvailableOccupancyTimeDelays(OccupancyTimeDelays)
                .SetDefaultOccupancyTimeDelay(OccupancyTimeDelays[TIME_DELAY_TEN_MINUTES])
                .SetAvailablePhotoCellModes(createPhotoCellModes(PhotoCellMode.Disabled, PhotoCellMode.OnOffPlusAdc, PhotoCellMode.NeverOffAdcOnly))
                .SetDefaultPhotoCellMode(PhotoCellMode.Disabled)
                .SetDefaultPhotoCellSetPoint1(50)
                .SetAvailablePhotoCellSetPoints1(PhotoCellSetPoints.FindAll(p => p.CompareTo(150) <= 0))
                .SetDimmingRangeSupport(true)
                .SetDefaultDimmingRangeLow(10)
                .SetDefaultDimmingRangeHigh(100)
                .SetMinDimmingRangeLow(10)
                .SetMinDimmingRangeHigh(10)
                .SetAvailableDimToOffDelays(DimToOffDelays)
                .SetDefaultDimToOffDelay(DimToOffDelays[TIME_DELAY_NONE])
            .Build();
            // The same builder call pattern repeats for each model; settings a model doesn't call
            // are left to whatever SensorBuilder uses by default.
            Sensors.Add(sensor);

            //add sbg == LSX-C
            sensor = new SensorBuilder(15, 5, Strings.Localization.SensorNameIntegrated)
                .SetDescription("SBG Series")
                .SetImage("sensor_sbg.png")
                .SetBLE(true)
                .SetVPL(true)
                .SetPhotoCellOnly(false)
                .SetSupportsAutomaticSetpointCalibration(true)
                .SetSupportsTestMode(true)
                .SetAvailableOccupancyTimeDelays(OccupancyTimeDelays)
                .SetDefaultOccupancyTimeDelay(OccupancyTimeDelays[TIME_DELAY_TEN_MINUTES])
                .SetAvailablePhotoCellModes(createPhotoCellModes(PhotoCellMode.Disabled, PhotoCellMode.OnOffPlusAdc, PhotoCellMode.NeverOffAdcOnly))
                .SetDefaultPhotoCellMode(PhotoCellMode.Disabled)
                .SetDefaultPhotoCellSetPoint1(50)
                .SetAvailablePhotoCellSetPoints1(PhotoCellSetPoints.FindAll(p => p.CompareTo(150) <= 0))
                .SetDimmingRangeSupport(true)
                .SetDefaultDimmingRangeLow(10)
                .SetDefaultDimmingRangeHigh(100)
                .SetMinDimmingRangeLow(10)
                .SetMinDimmingRangeHigh(10)
                .SetAvailableDimToOffDelays(DimToOffDelays)
                .SetDefaultDimToOffDelay(DimToOffDelays[TIME_DELAY_NONE])
            .Build();
            // Same option set as the sensor above; only the builder arguments, description and
            // image differ.
            Sensors.Add(sensor);

            //add sbo == LSX-E
            sensor = new SensorBuilder(16, 6, Strings.Localization.SensorNameEndMount)
                .SetDescription("SBO Series")
                .SetImage("sensor_sbo.png")
                .SetBLE(true)
                .SetVPL(true)
                .SetPhotoCellOnly(false)
                .SetSupportsAutomaticSetpointCalibration(true)
                .SetSupportsTestMode(true)
                .SetAvailableOccupancyTimeDelays(OccupancyTimeDelays)
                .SetDefaultOccupancyTimeDelay(OccupancyTimeDelays[TIME_DELAY_TEN_MINUTES])
                .SetAvailablePhotoCellModes(createPhotoCellModes(PhotoCellMode.Disabled, PhotoCellMode.OnOffPlusAdc, PhotoCellMode.NeverOffAdcOnly))
                .SetDefaultPhotoCellMode(PhotoCellMode.Disabled)
                .SetDefaultPhotoCellSetPoint1(50)
                .SetAvailablePhotoCellSetPoints1(PhotoCellSetPoints.FindAll(p => p.CompareTo(150) <= 0))
                .SetDimmingRangeSupport(true)
                .SetDefaultDimmingRangeLow(10)
                .SetDefaultDimmingRangeHigh(100)
                .SetMinDimmingRangeLow(10)
                .SetMinDimmingRangeHigh(10)
                .SetAvailableDimToOffDelays(DimToOffDelays)
                .SetDefaultDimToOffDelay(DimToOffDelays[TIME_DELAY_NONE])
            .Build();
            // The first three sensors get only the set points up to 150, which is 0.1 to 99 and
            // 110 to 150 given how PhotoCellSetPoints is built.
            Sensors.Add(sensor);

            // A local list, so it is rebuilt on each initSensors call and is not shared with the
            // lsxr list further down even though the values match.
            List<double> wallPhotocellSetPoints1 = new List<double>()
            {
                0.5, 1, 2, 4, 8, 16, 32, 64
            };
            //add 2, WSX
            sensor = new SensorBuilder(2, 0, Strings.Localization.SensorNameWallMountOnOff)
                .SetImage("sensor_wsx.png")
                .SetDescription("WSX PDT Series")
                .SetBLE(false)
                .SetVPL(true)
                .SetPhotoCellOnly(false)
                .SetSupportsAutomaticSetpointCalibration(true)
                .SetSupportsTestMode(false)
                .SetAvailableOccupancyTimeDelays(OccupancyTimeDelays)
                .SetDefaultOccupancyTimeDelay(OccupancyTimeDelays[TIME_DELAY_TEN_MINUTES])
                .SetDimmingRangeSupport(false)
                .SetAvailablePhotoCellModes(createPhotoCellModes(PhotoCellMode.Disabled, PhotoCellMode.InhibitOnly))
                .SetDefaultPhotoCellMode(PhotoCellMode.Disabled)
                .SetDefaultPhotoCellSetPoint1(0.5)
                .SetAvailablePhotoCellSetPoints1(wallPhotocellSetPoints1)
                .SetAvailableOnModes(OnModes)
                .SetDefaultOnMode(OnModes[0])
            .Build();
            // Wall-mount sensors get OnModes but no dim-to-off delays.
            Sensors.Add(sensor);

            //add 3, WSF
            List<double> wallPhotocellSetPoints2 = new List<double>() {
                LightProtocol.ProtocolValues.DARKNES_DAYLIGHT_SET_POINT_SET_NOW, 0.1, 1, 4, 8, 16, 24, 32, 48, 64, 80, 96, 128, 192, 256
            };
            // The same set point list is passed for both set point 1 and set point 2, with
            // defaults 64 and 24, which are both in it.
            sensor = new SensorBuilder(3, 1, Strings.Localization.SensorNameWallMountDimming)
                .SetImage("sensor_wsx_d.png")
                .SetDescription("WSX PDT D / MW Series")
                .SetGDH(true)
                .SetBLE(false)
                .SetVPL(true)
                .SetPhotoCellOnly(false)
                .SetSupportsAutomaticSetpointCalibration(false)
                .SetSupportsTestMode(true)
                .SetAvailableOccupancyTimeDelays(OccupancyTimeDelays)
                .SetDefaultOccupancyTimeDelay(OccupancyTimeDelays[TIME_DELAY_TEN_MINUTES])
                .SetAvailablePhotoCellModes(createPhotoCellModes(PhotoCellMode.Disabled, PhotoCellMode.InhibitOnly, PhotoCellMode.OnOffPlusAdc))
                .SetDefaultPhotoCellMode(PhotoCellMode.Disabled)
                .SetDefaultPhotoCellSetPoint1(64)
                .SetAvailablePhotoCellSetPoints1(wallPhotocellSetPoints2)
                .SetDefaultPhotoCellSetPoint2(24)
                .SetAvailablePhotoCellSetPoints2(wallPhotocellSetPoints2)
                .SetDimmingRangeSupport(true)
                .SetDefaultDimmingRangeLow(10)
                .SetDefaultDimmingRangeHigh(100)
                .SetMinDimmingRangeLow(10)
                .SetMinDimmingRangeHigh(10)
                .SetAvailableOnModes(OnModes)
                .SetDefaultOnMode(OnModes[0])
            .Build();
            // This sensor turns automatic set point calibration off, where the others shown turn
            // it on.
            Sensors.Add(sensor);

            // add 4 LSXR
            List<double> lsxrPhotocellSetPoints = new List<double>() {
                0.5, 1, 2, 4, 8, 16, 32, 64
            };
            // Unlike the first three sensors, this one allows a dimming range low end and minimum
            // of 0 instead of 10.
            sensor = new SensorBuilder(4, 3, Strings.Localization.SensorNameEndMount)
                .SetDescription("LSXR Series")
                .SetImage("sensor_lsxr.png")
                .SetBLE(false)
                .SetVPL(true)
                .SetPhotoCellOnly(false)
                .SetSupportsAutomaticSetpointCalibration(true)
                .SetSupportsTestMode(true)
                .SetAvailablePhotoCellModes(createPhotoCellModes(PhotoCellMode.Disabled, PhotoCellMode.FullControl, PhotoCellMode.InhibitOnly, PhotoCellMode.OnOffPlusAdc, PhotoCellMode.NeverOffAdcOnly))
                .SetDefaultPhotoCellMode(PhotoCellMode.Disabled)
                .SetAvailableOccupancyTimeDelays(OccupancyTimeDelays)
                .SetDefaultOccupancyTimeDelay(OccupancyTimeDelays[TIME_DELAY_TEN_MINUTES])
                .SetDefaultPhotoCellSetPoint1(4)
                .SetAvailablePhotoCellSetPoints1(lsxrPhotocellSetPoints)
                .SetDimmingRangeSupport(true)
                .SetDefaultDimmingRangeLow(0)
                .SetDefaultDimmingRangeHigh(100)
                .SetMinDimmingRangeLow(0)
                .SetMinDimmingRangeHigh(0)
                .SetAvailableDimToOffDelays(DimToOffDelays)
                .SetDefaultDimToOffDelay(DimToOffDelays[TIME_DELAY_NONE])
            .Build();
            // Five photocell modes are allowed here, including FullControl and InhibitOnly.
            Sensors.Add(sensor);

            // add 8
            List<TimeDelay> cmOccupancyTimeDelays = new List<TimeDelay>();
            // Copies the first nine occupancy delays, 30000 to 1200000, for the ceiling and nES
            // sensors.
            var sourceCmOccupancyTimeDelays = OccupancyTimeDelays;
            // The Count check keeps the copy from running past a shorter source list.
            for (int i = 0; i < sourceCmOccupancyTimeDelays.Count && i < 9; i++)
            {
                cmOccupancyTimeDelays.Add(sourceCmOccupancyTimeDelays[i]);
            }
            // The default still uses index 4, which stays valid because the trimmed list keeps
            // positions 0 to 8 of the full one.
            sensor = new SensorBuilder(8, 2, Strings.Localization.SensorNameCeilingMount)
                .SetDescription("CM, CMR Series")
                .SetImage("sensor_cm.png")
                .SetBLE(false)
                .SetVPL(true)
                .SetPhotoCellOnly(true)
                .SetSupportsAutomaticSetpointCalibration(true)
                .SetSupportsTestMode(true)
                .SetAvailableOccupancyTimeDelays(cmOccupancyTimeDelays)
                .SetDefaultOccupancyTimeDelay(cmOccupancyTimeDelays[TIME_DELAY_TEN_MINUTES])
                .SetAvailablePhotoCellModes(createPhotoCellModes(PhotoCellMode.Disabled, PhotoCellMode.FullControl, PhotoCellMode.InhibitOnly, PhotoCellMode.OnOffPlusAdc, PhotoCellMode.NeverOffAdcOnly))
                .SetDefaultPhotoCellMode(PhotoCellMode.Disabled)
                .SetDefaultPhotoCellSetPoint1(5)
                .SetAvailablePhotoCellSetPoints1(PhotoCellSetPoints)
                .SetDimmingRangeSupport(true)
                .SetDefaultDimmingRangeLow(0)
                .SetDefaultDimmingRangeHigh(100)
                .SetMinDimmingRangeLow(0)
                .SetMinDimmingRangeHigh(0)
                .SetAvailableDimToOffDelays(DimToOffDelays)
                .SetDefaultDimToOffDelay(DimToOffDelays[TIME_DELAY_NONE])
            .Build();
            // Gets the full PhotoCellSetPoints list with a default of 5, which is in the list.
            Sensors.Add(sensor);

            //add 17, MSOD
            sensor = new SensorBuilder(17, 8, Strings.Localization.SensorNameIntegrated)
                .SetDescription("MSOD, nES Series")
                .SetImage("sensor_msod.png")
                .SetBLE(false)
                .SetVPL(true)
                .SetPhotoCellOnly(true)
                .SetSupportsAutomaticSetpointCalibration(true)
                .SetSupportsTestMode(true)
                .SetAvailableOccupancyTimeDelays(cmOccupancyTimeDelays)
                .SetDefaultOccupancyTimeDelay(cmOccupancyTimeDelays[TIME_DELAY_TEN_MINUTES])
                .SetAvailablePhotoCellModes(createPhotoCellModes(PhotoCellMode.Disabled, PhotoCellMode.NeverOffAdcOnly, PhotoCellMode.FullControl))
                .SetDefaultPhotoCellMode(PhotoCellMode.Disabled)
                .SetDefaultPhotoCellSetPoint1(5)
                .SetAvailablePhotoCellSetPoints1(PhotoCellSetPoints)
                .SetDimmingRangeSupport(true)
                .SetDefaultDimmingRangeLow(0)
                .SetDefaultDimmingRangeHigh(100)
                .SetMinDimmingRangeLow(0)
                .SetMinDimmingRangeHigh(0)
            .Build();
            // No dim-to-off delays are set for this model, unlike the ceiling sensor above that
            // shares its delay list.
            Sensors.Add(sensor);

            //add 18, MSD
            sensor = new SensorBuilder(18, 9, Strings.Localization.SensorNameIntegrated)
                .SetDescription("MSD, nES Series")
                .SetImage("sensor_msd_nes.png")
                .SetBLE(false)
                .SetVPL(true)
                .SetPhotoCellOnly(true)
                .SetSupportsAutomaticSetpointCalibration(true)
                .SetSupportsTestMode(true)
                .SetAvailableOccupancyTimeDelays(cmOccupancyTimeDelays)
                .SetDefaultOccupancyTimeDelay(cmOccupancyTimeDelays[TIME_DELAY_TEN_MINUTES])
                .SetAvailablePhotoCellModes(createPhotoCellModes(PhotoCellMode.OnOffPlusAdc, PhotoCellMode.NeverOffAdcOnly))
                .SetDefaultPhotoCellMode(PhotoCellMode.NeverOffAdcOnly)
                .SetDefaultPhotoCellSetPoint1(5)
                .SetAvailablePhotoCellSetPoints1(PhotoCellSetPoints)
                .SetDimmingRangeSupport(true)
                .SetDefaultDimmingRangeLow(0)
                .SetDefaultDimmingRangeHigh(100)
                .SetMinDimmingRangeLow(0)
                .SetMinDimmingRangeHigh(0)
                .SetAvailableDimToOffDelays(DimToOffDelays)
                .SetDefaultDimToOffDelay(DimToOffDelays[TIME_DELAY_NONE])
            .Build();
            // Unlike every other model, its photocell modes leave out Disabled and default to
            // NeverOffAdcOnly.
            Sensors.Add(sensor);

            // add 1
            sensor = new SensorBuilder(1, 4, Strings.Localization.SensorNameIntegrated)
                .SetDescription("VERTEX Series")
                .SetImage("sensor_vertex.png")
                .SetBLE(false)
                .SetVPL(true)
                .SetPhotoCellOnly(false)
                .SetSupportsAutomaticSetpointCalibration(true)
                .SetSupportsTestMode(true)
                .SetAvailableOccupancyTimeDelays(OccupancyTimeDelays)
                .SetDefaultOccupancyTimeDelay(OccupancyTimeDelays[TIME_DELAY_TEN_MINUTES])
                .SetAvailablePhotoCellModes(createPhotoCellModes(PhotoCellMode.Disabled, PhotoCellMode.OnOffPlusAdc, PhotoCellMode.NeverOffAdcOnly))
                .SetDefaultPhotoCellMode(PhotoCellMode.Disabled)
                .SetDefaultPhotoCellSetPoint1(5)
                .SetAvailablePhotoCellSetPoints1(PhotoCellSetPoints)
                .SetDimmingRangeSupport(true)
                .SetDefaultDimmingRangeLow(10)
                .SetDefaultDimmingRangeHigh(100)
                .SetMinDimmingRangeLow(10)
                .SetMinDimmingRangeHigh(10)
                .SetAvailableDimToOffDelays(DimToOffDelays)
                .SetDefaultDimToOffDelay(DimToOffDelays[TIME_DELAY_NONE])
            .Build();
            // The last sensor in build order; the sort below settles the displayed position.
            Sensors.Add(sensor);

            // Hidden sensors are appended before sorting so they take their place by UI order like
            // the rest.
            if (ShowAllSensors)
                Sensors.AddRange(HiddenSensors);


            // Sorting last also recomputes the UI flags for the rebuilt list.
            sort();
        }

        /// <summary>
        /// Set by UpdateOrder whether or not any saved order was applied.
        /// </summary>
        public bool IsOrderLoaded { set; get; }

        /// <summary>
        /// Applies saved order and visibility keyed by sensor Id; a null map throws on Count.
        /// </summary>
        public void UpdateOrder(Dictionary<int, SensorOrder> orders)
        {
            // An empty map means nothing was saved, so the list is rebuilt with the builders'
            // default order instead.
            if (orders.Count > 0)
            {
                foreach (Sensor sensor in Sensors)
                {
                    int id = sensor.Id;
                    // Sensors without a saved entry keep their current UIOrder and visibility;
                    // keys matching no sensor are ignored.
                    if (orders.ContainsKey(id))
                    {
                        SensorOrder order = orders[id];
                        sensor.UIOrder = order.Order;
                        sensor.UIIsVisible = order.Visible;
                    }
                }

                // Re-sorts in place after all orders are written, so the comparer sees the final
                // values.
                sort();
            } else
            {
                initSensors();
            }
            IsOrderLoaded = true;
        }

        /// <summary>
        /// Visibility is changed by list position, and the UI flags are then recomputed over the
        /// whole list.
        /// </summary>
        public void SetVisibility(int pos, bool visible)
        {
            ReorderUtils.SetVisibility(pos, visible, Sensors);
            ReorderUtils.SetupUIFlags(Sensors);
        }

        /// <summary>
        /// The UI properties are swapped before Move so that from and to still point at the items
        /// the caller meant; after Move the positions hold different items.
        /// </summary>
        public void MoveSensor(int from, int to)
        {
            ReorderUtils.SwapUiProperties(from, to, Sensors);
            ReorderUtils.Move(from, to, Sensors);
        }

        /// <summary>
        /// Sorts the existing list in place, so references other code holds to Sensors see the new
        /// order.
        /// </summary>
        private void sort()
        {
            var list = Sensors;
            list.Sort(new UIReorderElementComparer<Sensor>());
            // Runs after the sort so it works on the final order.
            ReorderUtils.SetupUIFlags(list);
        }

        /// <summary>
        /// Turns the params array into a new list, so each sensor gets its own mode list even when
        /// the modes match.
        /// </summary>
        private List<PhotoCellMode> createPhotoCellModes(params PhotoCellMode[] modes)
        {
            List<PhotoCellMode> res = new List<PhotoCellMode>();
            foreach(PhotoCellMode mode in modes)
            {
                res.Add(mode);
            }
            return res;
        }

        /// <summary>
        /// Maps a displayed string back to its OnMode by comparing ToString output; the first match
        /// wins and null means no match.
        /// </summary>
        public OnMode GetOnModeFromString(string str) {
            foreach (OnMode mode in OnModes) {
                if (mode.ToString() == str)
                    return mode;
            }
            return null;
        }

        /// <summary>
        /// Matches on LocalizedName rather than ToString, so the string must be the localized
        /// label; returns null when nothing matches.
        /// </summary>
        public TestMode GetTestModeFromString(string str) {
            foreach (TestMode mode in TestModes) {
                if (mode.LocalizedName == str)
                    return mode;
            }
            return null;
        }

        /// <summary>
        /// Only searches the full occupancy list, which contains every entry of the trimmed
        /// nine-entry list used by some sensors.
        /// </summary>
        public TimeDelay GetOccupancyTimeDelayFromString(string str)
        {
            foreach(TimeDelay time in OccupancyTimeDelays)
            {
                if (time.ToString() == str)
                    return time;
            }
            return null;
        }

        /// <summary>
        /// Returns the first entry whose ToString equals the input, or null when none does.
        /// </summary>
        public TimeDelay GetDimToOfDelayFromString(string str)
        {
            foreach (TimeDelay time in DimToOffDelays)
            {
                if (time.ToString() == str)
                    return time;
            }
            return null;
        }
    }

    /// <summary>
    /// Reorderable setting item whose UI properties raise PropertyChanged so bound views refresh.
    /// </summary>
    public class SensorSetting : UIReorderElement, INotifyPropertyChanged
    {
        /// <summary>
        /// UIOrder is set through its property, so a PropertyChanged event is raised during
        /// construction, though nothing can be subscribed yet.
        /// </summary>
        public SensorSetting(int sensorId, int sensorType, int id, int order, SensorSettingType type)
        {
            SensorId = sensorId;
            SensorType = sensorType;
            Id = id;
            UIOrder = order;
            Type = type;
        }

        public int Id { get; private set; }

        public int SensorId { get; private set; }

        public int SensorType { get; private set; }

        public SensorSettingType Type { get; private set; }

        private int uiOrder;
        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        public int UIOrder
        {
            set
            {
                uiOrder = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UIOrder"));
            }
            get
            {
                return uiOrder;
            }
        }
        /// <summary>
        /// Items start out visible.
        /// </summary>
        private bool uiIsVisible = true;
        public bool UIIsVisible
        {
            set
            {
                uiIsVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UIIsVisible"));
            }
            get
            {
                return uiIsVisible;
            }
        }

        private bool uiIsFirstItem = false;
        public bool UIIsFirstItem
        {
            set
            {
                uiIsFirstItem = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UIIsFirstItem"));
            }
            get
            {
                return uiIsFirstItem;
            }
        }

        private bool uiIsLastItem = false;
        public bool UIIsLastItem
        {
            set
            {
                uiIsLastItem = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UIIsLastItem"));
            }
            get
            {
                return uiIsLastItem;
            }
        }

        /// <summary>
        /// Computed from Type, which is only set in the constructor, so it never needs a change
        /// notification; only SENSOR_GROUPING items can't be removed.
        /// </summary>
        public bool UIAllowRemove { get { return Type != SensorSettingType.SENSOR_GROUPING;  } }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
