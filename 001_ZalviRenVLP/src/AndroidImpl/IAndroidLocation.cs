/*
 * Android hook that reports whether location is enabled and can open the location settings.
 */
namespace ZalviRen.VLP.AndroidImpl {
    public interface IAndroidLocation {
        bool IsLocationEnabled { get; }

        void OpenLocationSettings();
    }
}
