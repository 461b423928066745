/*
 * Adapts the Plugin.BLE singletons, CrossBluetoothLE.Current and its Adapter, to
 * IBluetoothAdapterImpl. Plugin discovery, connection-lost and state events are translated into
 * this project's types. Each discovered device that BLEProfile recognises is wrapped in a
 * BluetoothLePluginDevice, given a display name, and raised through DeviceDiscoveredEvent. Wrapped
 * devices report their own connects and disconnects back through OnDeviceConnected and
 * OnDeviceDisconnected. This builds the connectedDevices list, which onDeviceConnectionLost
 * searches to raise DeviceConnectionLostEvent. Scan calls pass through
 * TaskUtils.AwaitTaskOnMainThreadAsync.
 */
using System;
using System.Collections.Generic;
using Plugin.BLE;
using Plugin.BLE.Abstractions.EventArgs;
using ZalviRen.VLP.Utils;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;

namespace ZalviRen.VLP.Bluetooth.PluginBLE {
    internal class BluetoothLePluginAdapter : IBluetoothAdapterImpl {
        private IAdapter adapter;
        private readonly IBluetoothLE ble;

        public event DeviceDiscovered DeviceDiscoveredEvent;
        public event StateChanged StateEvent;
        public event DeviceConnectionLost DeviceConnectionLostEvent;

        /// <summary>
        /// Filled only by devices whose ConnectAsync confirmed a connection. A device added twice
        /// appears twice, and Remove drops only the first entry.
        /// </summary>
        private List<BluetoothLePluginDevice> connectedDevices = new List<BluetoothLePluginDevice>();

        public BluetoothLePluginAdapter() {
            ble = CrossBluetoothLE.Current;
            adapter = ble?.Adapter;
            // Without either singleton nothing is wired up.
            if (IsAvailable) {
                // Plugin.BLE measures ScanTimeout in milliseconds, so one scan is limited to
                // 20000.
                adapter.ScanTimeout = 20000;
                adapter.DeviceDiscovered += onDeviceDiscovered;
                adapter.DeviceConnectionLost += onDeviceConnectionLost;
                ble.StateChanged += onStateChanged;
            }
        }

        public IAdapter PluginAdapter {
            get {
                return adapter;
            }
        }

        public IBluetoothLE PluginBLE {
            get {
                return ble;
            }
        }

        /// <summary>
        /// IsScanningDevices, State and the scan methods use adapter or ble without a null check,
        /// so they require this to be true.
        /// </summary>
        public bool IsAvailable {
            get {
                return adapter != null && ble != null;
            }
        }

        public bool IsScanningDevices {
            get {
                return adapter.IsScanning;
            }
        }

        public State State {
            get {
                return mapState(ble.State);
            }
        }

        public async Task StartScanningDevicesAsync()  {
            await TaskUtils.AwaitTaskOnMainThreadAsync(adapter.StartScanningForDevicesAsync());
        }

        public async Task StopScanningForDevicesAsync() {
            await TaskUtils.AwaitTaskOnMainThreadAsync(adapter.StopScanningForDevicesAsync());
        }

        /// <summary>
        /// Called by BluetoothLePluginDevice.ConnectAsync, only after the plugin lists the device
        /// as connected and Bluetooth is on.
        /// </summary>
        public void OnDeviceConnected(BluetoothLePluginDevice device) {
            connectedDevices.Add(device);
        }

        /// <summary>
        /// Called by BluetoothLePluginDevice.DisconnectAsync even when the plugin disconnect threw.
        /// </summary>
        public void OnDeviceDisconnected(BluetoothLePluginDevice device) {
            connectedDevices.Remove(device);
        }

        /// <summary>
        /// Devices for which BLEProfile.GetDeviceInfo returns null are ignored and no event is
        /// raised. Because the handler awaits the name lookup, the event can fire after the
        /// plugin's callback has returned.
        /// </summary>
        private async void onDeviceDiscovered(object sender, DeviceEventArgs e) {
            var deviceInfo = BLEProfile.GetDeviceInfo(e.Device.Name, e.Device.AdvertisementRecords);
            if (deviceInfo != null) {
                var device = new BluetoothLePluginDevice(this, e.Device, deviceInfo.OriginalName, deviceInfo.IsNameChangingSupported);
               
                // A custom name from the advertisement wins: CustomName "Desk" gives DisplayName
                // "Desk" with no lookup. Otherwise the stored name is fetched, keyed by the
                // original name.
                if (string.IsNullOrEmpty(deviceInfo.CustomName)) {
                    try {
                        // A null result is kept as the display name; only an exception falls back
                        // to OriginalName.
                        device.DisplayName = await DataManager.DefaultManager.GetBLEDeviceCustomName(device.Name);
                    } catch {
                        Utils.Logger.W("Couldn't get display name for " + device.Name);
                        device.DisplayName = deviceInfo.OriginalName;
                    }
                    
                } else {
                    device.DisplayName = deviceInfo.CustomName;
                }

                // Raised only after DisplayName is set, so subscribers always see a resolved name.
                DeviceDiscoveredEvent?.Invoke(device);
            }       
        }

        private void onDeviceConnectionLost(object sender, DeviceErrorEventArgs e) {
            Plugin.BLE.Abstractions.Contracts.IDevice device = e.Device;
            // Iterates backwards so RemoveAt does not shift entries not yet visited. Every entry
            // wrapping the lost plugin device, compared by reference, is removed and raises its
            // own event.
            for (int i = connectedDevices.Count - 1; i >= 0; i--) {
                if (connectedDevices[i].PluginDevice == device) {
                    BluetoothLePluginDevice lostDevice = connectedDevices[i];
                    connectedDevices.RemoveAt(i);
                    DeviceConnectionLostEvent?.Invoke(lostDevice);
                }
            }
        }

        private void onStateChanged(object sender, BluetoothStateChangedArgs e) {              
            StateEvent?.Invoke(mapState(e.NewState));
        }

        /// <summary>
        /// Each named plugin state maps to the State of the same name; any other value, such as the
        /// plugin's Unknown, becomes State.Unknown.
        /// </summary>
        private State mapState(BluetoothState state) {
            switch (state) {
                case BluetoothState.Unavailable:
                    return Bluetooth.State.Unavailable;
                case BluetoothState.Unauthorized:
                    return Bluetooth.State.Unauthorized;
                case BluetoothState.TurningOn:
                    return Bluetooth.State.TurningOn;
                case BluetoothState.On:
                    return Bluetooth.State.On;
                case BluetoothState.TurningOff:
                    return Bluetooth.State.TurningOff;
                case BluetoothState.Off:
                    return Bluetooth.State.Off;
                default:
                    return Bluetooth.State.Unknown;
            }
        }
    }
}
