/*
 * Wraps a Plugin.BLE device and keeps the original advertised name apart from a settable display
 * name. Connection state is checked against the plugin adapter's ConnectedDevices and the BLE
 * power state. Successful connects and all disconnects are reported to the owning
 * BluetoothLePluginAdapter. Plugin calls go through TaskUtils.AwaitTaskOnMainThreadAsync with
 * timeouts: 5000 to connect and 6000 for a service lookup.
 */
using ZalviRen.VLP.Utils;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ZalviRen.VLP.Bluetooth.PluginBLE {
    internal class BluetoothLePluginDevice : IDevice {

        private BluetoothLePluginAdapter adapterImpl;
        private string name;
        private Plugin.BLE.Abstractions.Contracts.IDevice device;

        public BluetoothLePluginDevice(BluetoothLePluginAdapter adapterImpl, Plugin.BLE.Abstractions.Contracts.IDevice device, string originalName, bool nameChangingSupported) {
            this.adapterImpl = adapterImpl;
            this.device = device;
            name = originalName;
            IsNameChangingSupported = nameChangingSupported;
        }

        /// <summary>
        /// Connected means all three hold: the plugin list is non-null, it contains this plugin
        /// device, and Bluetooth is on.
        /// </summary>
        private bool isConnected() {
            var connectedDevices = adapterImpl.PluginAdapter.ConnectedDevices;
            return connectedDevices != null && connectedDevices.Contains(device) && adapterImpl.PluginBLE.IsOn;
        }

        public Plugin.BLE.Abstractions.Contracts.IDevice PluginDevice {
            get {
                return device;
            }
        }

        public string DisplayName { get; set; }

        public bool IsNameChangingSupported { get; private set; }

        public string Name {
            get {
                return name;
            }
        }

        public double Rssi {
            get {
                return device.Rssi;
            }
        }

        /// <summary>
        /// Returns false without trying when Bluetooth is off. It also returns false when the
        /// connect finished but isConnected fails.
        /// </summary>
        public async Task<bool> ConnectAsync() {
            if (adapterImpl.PluginBLE.IsOn) {
                var connectTask = TaskUtils.AwaitTaskOnMainThreadAsync(adapterImpl.PluginAdapter.ConnectToDeviceAsync(device));
                // On timeout the pending connection is cancelled by a disconnect and "connect
                // timeout" is thrown rather than false returned.
                if (await TaskUtils.TaskWithTimeout(connectTask, 5000) != connectTask) {
                    await TaskUtils.AwaitTaskOnMainThreadAsync(adapterImpl.PluginAdapter.DisconnectDeviceAsync(device));
                    throw new Exception("connect timeout");
                } else {
                    if (isConnected()) {
                        // Registration lets the adapter raise DeviceConnectionLostEvent for this
                        // wrapper later.
                        adapterImpl.OnDeviceConnected(this);
                        return true;
                    }
                }
            }

            return false;
        }

        public async Task DisconnectAsync() {
            try {
                await TaskUtils.AwaitTaskOnMainThreadAsync(adapterImpl.PluginAdapter.DisconnectDeviceAsync(device));
            } catch (Exception e) {
                Logger.W("Disconnecting device failed: " + e.Message);
            }
            // Runs even after a logged failure, so the adapter stops tracking the device either
            // way.
            adapterImpl.OnDeviceDisconnected(this);
        }

        /// <summary>
        /// Returns null when not connected, on timeout, or when the plugin finds no such service. A
        /// uuid string that is not a valid Guid makes the Guid constructor throw.
        /// </summary>
        public async Task<IBluetoothService> GetServiceAsync(string uuid) {
            if (!isConnected()) {
                return null;
            }

            var getServiceTask = TaskUtils.AwaitTaskOnMainThreadAsync(device.GetServiceAsync(new Guid(uuid)));
            if(await TaskUtils.TaskWithTimeout(getServiceTask, 6000) == getServiceTask) {
                var service = getServiceTask.Result;
                return (service == null) ? null : new BluetoothLePluginService(service);
            } else {
                return null;
            }
        }
    }
}
