using ZalviRen.VLP.Bluetooth;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace ZalviRen.VLP.LightProtocol.Commands
{
    /// <summary>
    /// Sets up the encrypted link by the key exchange, then writes the PIN as ASCII digits over it.
    /// A fixture refuses a wrong PIN, and then this reports failure.
    /// </summary>
    public class BLEUnlockAndEncryptCommand : BLECommand
    {
        private const string BLE_PIN_CHAR_UUID = "71040001-7686-466d-a0d1-127a092f410c";

        public BLEUnlockAndEncryptCommand(string pinCode)
            : base(BLE_PIN_CHAR_UUID, Encoding.ASCII.GetBytes(pinCode))
        { }

        public override async Task<bool> WriteAsync(Connection connection, List<ICharacteristic> characteristics)
        {
            if (!await new BLEEncryptCommand().WriteAsync(connection, characteristics))
            {
                return false;
            }
            return await base.WriteAsync(connection, characteristics);
        }
    }
}
