/*
 * A discovered device with an original name, a display name and signal strength, plus connect,
 * disconnect and service lookup by UUID string.
 */
using System.Threading.Tasks;

namespace ZalviRen.VLP.Bluetooth {
    public interface IDevice {
        string Name { get; }
        string DisplayName { get; set; }
        double Rssi { get; }
        bool IsNameChangingSupported { get; }

        Task<bool> ConnectAsync();
        Task DisconnectAsync();
        Task<IBluetoothService> GetServiceAsync(string uuid);
    }
}
