/*
 * Callback signature for a newly discovered device; the plugin adapter raises it after setting the
 * display name.
 */
namespace ZalviRen.VLP.Bluetooth {
    public delegate void DeviceDiscovered(IDevice device);
}
