/*
 * Callback signature for a device whose connection was lost.
 */
namespace ZalviRen.VLP.Bluetooth {
    public delegate void DeviceConnectionLost(IDevice device);
}
