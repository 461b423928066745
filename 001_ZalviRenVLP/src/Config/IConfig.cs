/*
 * Platform configuration values: inflation and navigation delays, device width, assets base path
 * and version string.
 */
namespace ZalviRen.VLP.Config {
    public interface IConfig {
        int DelayBeforeInflatingHeavyViews { get; }
        int DelayBeforeInflatingHeavyActivities { get; }
        int DelayBeforeNavigationPaneSwitching { get; }
        int DeviceWidth { get; }
        string BaseAssetsPath { get; }
        string Version { get; }
    }
}
