/*
 * Calibration choice with explicit values: Auto is 0 and Manual is 1.
 */
namespace ZalviRen.VLP.Models {
    public enum CalibrationMode {
        Auto = 0,
        Manual = 1,
    }
}
