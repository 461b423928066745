/*
 * Shows one fixture's diagnostics. The constructor starts readDiagnostics without waiting for it,
 * so the page first binds to a properties object built from null. One connection then sends the
 * unlock command with the PIN and reads the diagnostics characteristics. On success the read
 * values replace properties, UpdateTime records the local time, and a single change notification
 * refreshes every binding. Identify and the two hint dialogs are plain commands, and the identify
 * button is disabled while an identify command is being sent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using ZalviRen.VLP.Bluetooth;
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.LightProtocol;
using ZalviRen.VLP.LightProtocol.Commands;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Strings;
using Xamarin.Forms;

namespace ZalviRen.VLP.ViewModels
{
    /// <summary>
    /// Reads a fixture's diagnostics once, over the link the PIN unlocks, and shows them with the
    /// time they were read.
    /// </summary>
    public class BLEFixtureDiagnosticsVM : BLEBaseProgrammingVM, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public override bool SelectDeselectAllEnabled => false;

        private JalrotraButton identifyButton;
        private IDevice device;
        /// <summary>
        /// Starts with an object over no values, so the getters below have a non-null properties
        /// field to read before the first read completes.
        /// </summary>
        private BLEDiagnosticsProperties properties = new BLEDiagnosticsProperties(null);

        public BLEFixtureDiagnosticsVM(IBaseView view, ToastMessage toastMessage, JalrotraButton identifyButton, IDevice device, string pinCode)
            : base(view, toastMessage)
        {
            this.identifyButton = identifyButton;
            this.device = device;

            // The same PIN that unlocks the diagnostics read is used for identify.
            IdentifyCommand = new Command(async () => await OnIdentifyClicked(device, pinCode));
            ShowHintCurrentTemperature = new Command(async () => await View.ShowMessageDialog(
                Localization.BLEDiagnosticsCurrentFixtureTemperature,
                Localization.BLEDiagnosticsCurrentFixtureTemperatureHint,
                Localization.OK));
            ShowHintThermalFoldbackEngaged = new Command(async () => await View.ShowMessageDialog(
                Localization.BLEDiagnosticsThermalFoldbackEngaged,
                Localization.BLEDiagnosticsThermalFoldbackEngagedHint,
                Localization.OK));

            // Not awaited: the constructor returns while the read is still running, and the
            // loading indicator covers the wait.
            readDiagnostics(pinCode);
        }

        public ICommand IdentifyCommand { get; }
        public ICommand ShowHintCurrentTemperature { get; }
        public ICommand ShowHintThermalFoldbackEngaged { get; }

        public string DeviceName => device.DisplayName;
        /// <summary>
        /// The reading becomes text only when present; when it is absent the binding gets null.
        /// </summary>
        public string LifetimeUsage => properties.LifetimeUsage?.ToString();
        public string CurrentFixtureTemperature => properties.CurrentFixtureTemperature?.ToString();
        public string TermalFoldbackEngaged => properties.TermalFoldbackEngaged?.ToString();
        public string FirmwareRenesasMcu => properties.FirmwareRenesasMcu;
        public string FirmwareBleModule => properties.FirmwareBleModule;
        public string FirmwareSensor => properties.FirmwareSensor;
        public string HardwarePartSmartHub => properties.HardwarePartSmartHub;
        public string HardwarePartSensor => properties.HardwarePartSensor;
        public string UpdateTime { get; private set; }

        protected override void OnIsSendingIdentifyCommandChanged()
        {
            // Called by the base class when its identify-sending flag changes, so the button comes
            // back once sending ends.
            identifyButton.IsEnabled = !IsSendingIdentifyCommand;
        }

        private async void readDiagnostics(string pinCode)
        {
            View.ShowLoading();
            var connection = createConnection(new SendCommandsConnection(device, connectionErrorCallback));
            // The unlock command is passed as the command list and the characteristics as what to
            // read, all on one connection.
            var values = await connection.ExecuteAndRead(
                new List<BLECommand> { CommandGenerator.GenerateBLEUnlockCommand(pinCode) },
                BLEDiagnosticsProperties.CreateDiagnosticsCharacteristics());
            onConnectionFinished(connection);
            View.HideLoading();

            // On error, properties and UpdateTime keep their earlier values; reporting the error
            // is left to the connection's error callback and onConnectionFinished.
            if (!connection.IsError)
            {
                properties = new BLEDiagnosticsProperties(values);
                // "g" is the current culture's general short date and time pattern: the date, then
                // hours and minutes without seconds.
                UpdateTime = string.Format(Localization.BLEDiagnosticsUpdateTime, DateTime.Now.ToString("g"));
                // An empty name tells the bindings that every property changed.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
            }
        }
    }
}
