/*
 * Edits a fixture's display name, starting from the name currently shown. Saving trims the entry,
 * or uses the device's own Name when the entry is blank. If the fixture supports renaming, it
 * first writes the name to the fixture over one connection. Only when that connection succeeds
 * does it store the name through DataManager, set DisplayName, run the caller's callback and pop
 * the page. A failed connection leaves everything unchanged and keeps the page open.
 */
using System.ComponentModel;
using System.Windows.Input;
using ZalviRen.VLP.Bluetooth;
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.LightProtocol;
using Xamarin.Forms;

namespace ZalviRen.VLP.ViewModels
{
    /// <summary>
    /// Gives a fixture a name of the user's: a fixture that supports it is renamed itself, and the
    /// app keeps the name (DataManager) for every fixture. An empty name goes back to the original.
    /// </summary>
    public class BLEDeviceNameEditVM : BLEBaseProgrammingVM, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public override bool SelectDeselectAllEnabled => false;

        private IDevice device;
        private System.Action actionDisplayNameChanged;
        private string pinCode;

        public BLEDeviceNameEditVM(IBaseView view, IDevice device, System.Action actionDisplayNameChanged, string pinCode)
            : base(view, null)
        {
            this.device = device;
            this.actionDisplayNameChanged = actionDisplayNameChanged;
            this.pinCode = pinCode;
            // Assigns the backing field, so the initial value raises no change events.
            sensorName = device.DisplayName;

            SaveCommand = new Command(save);
            ClearEntryCommand = new Command(() => SensorName = "");
        }

        /// <summary>
        /// Nothing on this page takes its look from the view model.
        /// </summary>
        public void Initialize(ResourceDictionary resources)
        { }

        public ICommand SaveCommand { get; }
        public ICommand ClearEntryCommand { get; }

        public string SensorOriginalName => device.Name;

        private string sensorName;
        public string SensorName
        {
            get => sensorName;
            set
            {
                sensorName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SensorName)));
                // SensorNameNotEmpty is derived from SensorName, so it is announced with every
                // change and bindings to it refresh too.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SensorNameNotEmpty)));
            }
        }

        public bool SensorNameNotEmpty => !string.IsNullOrEmpty(SensorName);

        private async void save()
        {
            // Example: "  Lamp 2 " is saved as "Lamp 2", while "" or "   " saves device.Name,
            // which restores the original name.
            string name = string.IsNullOrWhiteSpace(SensorName) ? device.Name : SensorName.Trim();

            if (device.IsNameChangingSupported)
            {
                // Without Bluetooth nothing is saved, not even the app's local copy of the name.
                if (!await checkBleAvailable())
                    return;

                View.ShowLoading();
                var connection = createConnection(new SendCommandsConnection(device, connectionErrorCallback));
                await connection.Execute(CommandGenerator.GenerateBLEChangeNameCommand(name, pinCode));
                onConnectionFinished(connection);
                View.HideLoading();

                // After a failed connection the custom name is not stored, so the stored name does
                // not get ahead of the fixture's own.
                if (connection.IsError)
                    return;
            }

            // Keyed by device.Name, the original name, so the custom name stays attached however
            // often DisplayName changes.
            await DataManager.DefaultManager.SaveBLEDeviceCustomName(device.Name, name);
            device.DisplayName = name;
            // Lets the caller refresh what it shows; a fixture row passes a callback that
            // re-announces its Name.
            actionDisplayNameChanged?.Invoke();
            View.PopAsync();
        }
    }
}
