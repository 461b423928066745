/*
 * Wraps a Plugin.BLE service. Its characteristics are fetched through
 * TaskUtils.AwaitTaskOnMainThreadAsync with no timeout, and each is wrapped with the passed
 * connection so its data uses that connection's Encryption.
 */
using System;
using System.Collections.Generic;
using ZalviRen.VLP.Utils;
using System.Threading.Tasks;

namespace ZalviRen.VLP.Bluetooth.PluginBLE {
    internal class BluetoothLePluginService : IBluetoothService {

        private Plugin.BLE.Abstractions.Contracts.IService service;

        public BluetoothLePluginService(Plugin.BLE.Abstractions.Contracts.IService service) {
            this.service = service;
        }

        public string Name {
            get {
                return service.Name;
            }
        }

        public async Task<List<ICharacteristic>> GetCharacteristicsAsync(Connection connection) {
            var list = await TaskUtils.AwaitTaskOnMainThreadAsync(service.GetCharacteristicsAsync());
            var result = new List<ICharacteristic>();
            // Keeps the plugin's order and builds a new wrapper list on every call.
            foreach (var item in list) {
                result.Add(new BluetoothLePluginCharacteristic(connection, item));
            }
            return result;
        }
    }
}
