/*
 * Pairs a characteristic UUID with the bytes to write to it. WriteAsync sends those bytes to the
 * matching characteristic of the connected device. Subclasses can override WriteAsync for
 * multi-step writes and reuse writeCharacteristicAsync for each individual write.
 */
using ZalviRen.VLP.Bluetooth;
using ZalviRen.VLP.Utils;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalviRen.VLP.LightProtocol.Commands
{
    public class BLECommand
    {
        string characteristicUuid;

        private byte[] value;

        /// <summary>
        /// Convenience form that wraps a single byte into a one-element payload.
        /// </summary>
        public BLECommand(string characteristicUuid, byte value)
            : this(characteristicUuid, new byte[] { value })
        { }

        public BLECommand(string characteristicUuid, byte[] value)
        {
            this.characteristicUuid = characteristicUuid;
            this.value = value;
        }

        public string Uuid
        {
            get
            {
                return this.characteristicUuid;
            }
        }

        public byte[] Value
        {
            get
            {
                return this.value;
            }
            // Protected so subclasses can fill the payload after construction, as
            // BLEEncryptCommand does on its first write.
            protected set
            {
                this.value = value;
            }
        }

        public virtual Task<bool> WriteAsync(Connection connection, List<ICharacteristic> characteristics)
        {
            return writeCharacteristicAsync(connection, characteristics, this.characteristicUuid, this.value);
        }

        /// <summary>
        /// Writes to the first characteristic whose Uuid equals the given string by ordinal
        /// comparison, and returns that write's result. If none matches, it logs and returns false
        /// without throwing.
        /// </summary>
        protected async Task<bool> writeCharacteristicAsync(Connection connection, List<ICharacteristic> characteristics, string uuid, byte[] value)
        {
            foreach (var characteristic in characteristics)
            {
                if (characteristic.Uuid == uuid)
                {
                    return await characteristic.WriteAsync(value);
                }
            }

            Logger.D("Characteristic with uuid " + uuid + " is not found.");

            return false;
        }
    }
}
