/*
 * Placeholder command with no characteristic UUID whose write always reports false without
 * touching the connection.
 */
using ZalviRen.VLP.Bluetooth;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalviRen.VLP.LightProtocol.Commands
{
    public class BLEUnsupportedCommand : BLECommand
    {
        public BLEUnsupportedCommand() : base(null, 0) { }

        public override Task<bool> WriteAsync(Connection connection, List<ICharacteristic> characteristics)
        {
            return Task.Run<bool>(() => false);
        }
    }
}
