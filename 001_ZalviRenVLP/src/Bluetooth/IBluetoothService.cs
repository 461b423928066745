/*
 * A Bluetooth service with a name, whose characteristics are listed for a given connection.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalviRen.VLP.Bluetooth {
    public interface IBluetoothService {
        string Name { get; }
        Task<List<ICharacteristic>> GetCharacteristicsAsync(Connection connection);
    }
}
