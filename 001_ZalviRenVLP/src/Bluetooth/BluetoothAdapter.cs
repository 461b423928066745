/*
 * A lazily created single instance that implements the same adapter interface it wraps, so callers
 * such as SendCommandsConnection reach Bluetooth through Instance alone. Properties read the
 * wrapped adapter's value on every access, and the event accessors add and remove handlers
 * directly on it.
 */
using System.Threading.Tasks;
using ZalviRen.VLP.Bluetooth.PluginBLE;

namespace ZalviRen.VLP.Bluetooth {
    /// <summary>
    /// The app's one Bluetooth adapter; it hands every call to the Plugin.BLE wrapper.
    /// </summary>
    public class BluetoothAdapter : IBluetoothAdapterImpl {
        private static BluetoothAdapter instance;

        /// <summary>
        /// The first read builds the instance; every later read returns that same object.
        /// </summary>
        public static BluetoothAdapter Instance {
            get {
                if (instance == null) {
                    instance = new BluetoothAdapter(new BluetoothLePluginAdapter());
                }
                return instance;
            }
        }

        private IBluetoothAdapterImpl impl;

        private BluetoothAdapter(IBluetoothAdapterImpl impl) {
            this.impl = impl;
        }

        public bool IsAvailable => impl.IsAvailable;

        /// <summary>
        /// Handlers are kept by the wrapped adapter, not here, so one added here must be removed
        /// through this same event to stop it, as SendCommandsConnection does in its finally block.
        /// </summary>
        public event StateChanged StateEvent {
            add { impl.StateEvent += value; }
            remove { impl.StateEvent -= value; }
        }

        public event DeviceDiscovered DeviceDiscoveredEvent {
            add { impl.DeviceDiscoveredEvent += value; }
            remove { impl.DeviceDiscoveredEvent -= value; }
        }

        public event DeviceConnectionLost DeviceConnectionLostEvent {
            add { impl.DeviceConnectionLostEvent += value; }
            remove { impl.DeviceConnectionLostEvent -= value; }
        }

        public State State => impl.State;

        public bool IsScanningDevices => impl.IsScanningDevices;

        public Task StartScanningDevicesAsync() {
            return impl.StartScanningDevicesAsync();
        }

        public Task StopScanningForDevicesAsync() {
            return impl.StopScanningForDevicesAsync();
        }
    }
}
