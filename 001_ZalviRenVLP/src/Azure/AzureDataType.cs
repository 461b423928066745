/*
 * Enumerates four Azure data kinds: profiles, sensor order, sensor-settings order and BLE device
 * names.
 */
namespace ZalviRen.VLP.Azure {
    public enum AzureDataType {
        PROFILES,
        SENSORS_ORDER,
        SENSORS_SETTINGS_ORDER,
        BLE_DEVICE_NAME
    }
}
