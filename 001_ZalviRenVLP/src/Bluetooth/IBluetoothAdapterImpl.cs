/*
 * Platform-neutral Bluetooth adapter contract: reports availability and state, raises state,
 * discovery and connection-lost events, and starts or stops scanning.
 */
using System.Threading.Tasks;

namespace ZalviRen.VLP.Bluetooth {
    public interface IBluetoothAdapterImpl {
        bool IsAvailable { get; }
        event StateChanged StateEvent;
        event DeviceDiscovered DeviceDiscoveredEvent;
        event DeviceConnectionLost DeviceConnectionLostEvent;

        State State { get; }
        bool IsScanningDevices { get; }
        Task StartScanningDevicesAsync();
        Task StopScanningForDevicesAsync();
    }
}
