using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalviRen.VLP.LightProtocol.Commands;
using ZalviRen.VLP.Utils;

namespace ZalviRen.VLP.Bluetooth {
    /// <summary>
    /// One visit to a fixture: connect, find the fixture service and its characteristics, write the
    /// commands in order (an unlock command first sets up the encrypted link), read the asked-for
    /// characteristics, then disconnect. A failure is reported through the error callback and
    /// leaves IsError set.
    /// </summary>
    public class SendCommandsConnection : Connection {
        private IDevice device;
        private ErrorCallback<IDevice> errorCallback;

        public SendCommandsConnection(IDevice device, ErrorCallback<IDevice> errorCallback) {
            this.device = device;
            this.errorCallback = errorCallback;
            Encryption = new PassThroughEncryption();
        }

        public IEncryption Encryption { get; set; }

        public event Action DisconnectedEvent;

        public bool IsError { get; private set; }

        public Task Execute(List<BLECommand> commands) {
            return ExecuteAndRead(commands, null);
        }

        /// <summary>
        /// Returns the plain values of the characteristics in readUuids that the fixture has.
        /// </summary>
        public async Task<Dictionary<string, byte[]>> ExecuteAndRead(List<BLECommand> commands, List<string> readUuids) {
            var values = new Dictionary<string, byte[]>();
            DeviceConnectionLost connectionLost = (lostDevice) => {
                if (lostDevice == device) {
                    DisconnectedEvent?.Invoke();
                }
            };
            BluetoothAdapter.Instance.DeviceConnectionLostEvent += connectionLost;
            try {
                await connect();

                var service = await device.GetServiceAsync(BLEProfile.SERVICE_UUID);
                if (service == null) {
                    throw new Exception("Fixture service not found");
                }
                var characteristics = await service.GetCharacteristicsAsync(this);

                foreach (var command in commands) {
                    if (!await command.WriteAsync(this, characteristics)) {
                        throw new Exception("Writing " + command.Uuid + " failed");
                    }
                }

                if (readUuids != null) {
                    foreach (var characteristic in characteristics) {
                        if (readUuids.Contains(characteristic.Uuid)) {
                            values[characteristic.Uuid] = await characteristic.ReadAsync();
                        }
                    }
                }
            } catch (Exception e) {
                Logger.W("Connection to " + device.Name + " failed: " + e.Message);
                IsError = true;
                errorCallback?.Invoke(device, e);
            } finally {
                BluetoothAdapter.Instance.DeviceConnectionLostEvent -= connectionLost;
                await device.DisconnectAsync();
            }
            return values;
        }

        public async void DestroyAsync() {
            await device.DisconnectAsync();
            DisconnectedEvent?.Invoke();
        }

        /// <summary>
        /// Up to BLUETOOTH_MAX_CONNECT_ATTEMPTS tries, each ending after BLUETOOTH_CONNECT_TIMEOUT.
        /// </summary>
        private async Task connect() {
            for (int attempt = 0; attempt < Constants.BLUETOOTH_MAX_CONNECT_ATTEMPTS; attempt++) {
                try {
                    if (await device.ConnectAsync()) {
                        return;
                    }
                } catch (Exception e) {
                    Logger.W("Connect attempt failed: " + e.Message);
                }
            }
            throw new Exception("Couldn't connect to " + device.Name);
        }

        /// <summary>
        /// Data passes unchanged until a command sets up the encrypted link.
        /// </summary>
        private class PassThroughEncryption : IEncryption {
            public byte[] Encrypt(byte[] plainData) {
                return plainData;
            }

            public byte[] Decrypt(byte[] encryptedData) {
                return encryptedData;
            }
        }
    }
}
