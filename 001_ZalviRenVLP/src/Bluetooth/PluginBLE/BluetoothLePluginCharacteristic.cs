/*
 * Wraps a Plugin.BLE characteristic so callers handle plaintext. Writes pass through the
 * connection's Encrypt, while reads and value notifications pass through Decrypt. Plugin calls go
 * through TaskUtils.AwaitTaskOnMainThreadAsync and are bounded by TaskUtils.TaskWithTimeout at
 * 15000.
 */
using ZalviRen.VLP.Utils;
using Plugin.BLE.Abstractions.EventArgs;
using System;
using System.Threading.Tasks;

namespace ZalviRen.VLP.Bluetooth.PluginBLE {
    internal class BluetoothLePluginCharacteristic : ICharacteristic {

        /// <summary>
        /// Encryption is read from the connection on every call, so replacing it affects all later
        /// reads, writes and notifications.
        /// </summary>
        private Connection connection;
        private Plugin.BLE.Abstractions.Contracts.ICharacteristic characteristic;

        public BluetoothLePluginCharacteristic(Connection connection, Plugin.BLE.Abstractions.Contracts.ICharacteristic characteristic) {
            this.connection = connection;
            this.characteristic = characteristic;
        }

        public event ValueUpdatedEvent ValueUpdated;

        public string Name {
            get {
                return characteristic.Name;
            }
        }

        public string Uuid {
            get {
                return characteristic.Uuid;
            }
        }

        public byte[] Value {
            get {
                return characteristic.Value;
            }
        }

        public async Task<byte[]> ReadAsync() {
            var readTask = TaskUtils.AwaitTaskOnMainThreadAsync(characteristic.ReadAsync());
            // When the task returned is readTask, the read finished in time. Otherwise the method
            // returns null instead of throwing.
            if (await TaskUtils.TaskWithTimeout(readTask, 15000) == readTask) {
                byte[] encryptedValue = readTask.Result;
                byte[] plainValue = connection.Encryption.Decrypt(encryptedValue);

                return plainValue;
            } else {
                return null;
            }
        }

        public Task StartUpdatesAsync() {
            // The handler is attached before updates start. Calling this twice attaches it twice,
            // so each update would raise ValueUpdated twice.
            characteristic.ValueUpdated += Characteristic_ValueUpdated;
            return TaskUtils.TaskWithTimeout(characteristic.StartUpdatesAsync(), 15000);
        }

        public async Task StopUpdatesAsync() {
            // The source completes on disconnect, so stopping on a dropped link does not wait out
            // the full timeout.
            TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();
            Action disconnectedEvent = () => { tcs.SetResult(null); };
            connection.DisconnectedEvent += disconnectedEvent;

            characteristic.ValueUpdated -= Characteristic_ValueUpdated;
            await Task.WhenAny(TaskUtils.TaskWithTimeout(characteristic.StopUpdatesAsync(), 15000), tcs.Task);
            // Settles the source when the stop finished or timed out first, before the disconnect
            // handler is detached.
            if (!tcs.Task.IsCompleted) {
                tcs.SetCanceled();
            }
            connection.DisconnectedEvent -= disconnectedEvent;
        }

        public async Task<bool> WriteAsync(byte[] data) {
            byte[] encryptedValue = connection.Encryption.Encrypt(data);
            var writeTask = TaskUtils.AwaitTaskOnMainThreadAsync(characteristic.WriteAsync(encryptedValue));
            // True only when the write finished within 15000 and the plugin reported success; a
            // timeout yields false.
            return await TaskUtils.TaskWithTimeout(writeTask, 15000) == writeTask && writeTask.Result;
        }

        /// <summary>
        /// Decrypts the value carried in the event arguments and raises ValueUpdated with the
        /// plaintext bytes.
        /// </summary>
        private void Characteristic_ValueUpdated(object sender, CharacteristicUpdatedEventArgs e) {
            byte[] encryptedValue = e.Characteristic.Value;
            byte[] bytes = connection.Encryption.Decrypt(encryptedValue);
            ValueUpdated?.Invoke(new ValueUpdatedEventArgs(bytes));
        }
    }
}
