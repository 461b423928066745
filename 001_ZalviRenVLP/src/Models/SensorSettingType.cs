/*
 * Sensor setting categories, numbered implicitly from Pin at 0 to SENSOR_GROUPING at 7.
 */
namespace ZalviRen.VLP.Models {
    public enum SensorSettingType {
        Pin,
        Testing,
        Occupancy,
        Trim,
        DimmingOnMode,
        DimmingDimToOfTimeDelay,
        Photocell,
        SENSOR_GROUPING
    }
}
