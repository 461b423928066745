/*
 * A single characteristic: name, UUID and last value, byte-array read and write, and value-update
 * notifications raised through ValueUpdated.
 */
using System.Threading.Tasks;

namespace ZalviRen.VLP.Bluetooth {
    public interface ICharacteristic {
        string Name { get; }
        string Uuid { get; }
        byte[] Value { get; }
        event ValueUpdatedEvent ValueUpdated;

        Task<bool> WriteAsync(byte[] data);
        Task<byte[]> ReadAsync();
        Task StartUpdatesAsync();
        Task StopUpdatesAsync();
    }
}
