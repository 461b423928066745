/*
 * Base view model for pushing commands to fixtures over Bluetooth. Showing the page subscribes to
 * discovery events and runs refresh, which clears the list and the selection and starts a scan.
 * Each discovered device is added on the main thread to both the fixtures list and the rows view.
 * Rows report their selection through AddSelectedFixture and RemoveSelectedFixture, which gate the
 * send command. Sending stops the scan, then connects to each selected fixture in turn with the
 * commands a subclass generates, marking each row and raising a progress message, and ends with a
 * finish message carrying the success count.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using ZalviRen.VLP.Bluetooth;
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.LightProtocol;
using ZalviRen.VLP.LightProtocol.Commands;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Strings;
using ZalviRen.VLP.Utils;
using ZalviRen.VLP.Views;
using Xamarin.Forms;

namespace ZalviRen.VLP.ViewModels
{
    /// <summary>
    /// Base for the pages that list the fixtures in range, strongest first, and send commands to
    /// the selected ones, one fixture after another. The list is scanned while the page is shown
    /// and on refresh.
    /// </summary>
    public abstract class BLEPushProgrammingBaseVM : BLEBaseProgrammingVM, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private BLEFixturesRowsView fixturesView;
        private List<IDevice> fixtures = new List<IDevice>();
        private List<IDevice> selectedFixtures = new List<IDevice>();
        private JalrotraCommand sendCommand;
        /// <summary>
        /// Counts refreshes, so that a scan which finishes after a newer refresh has started does
        /// not overwrite that refresh's flags.
        /// </summary>
        private int scanNumber;

        protected Profile Profile { get; }

        public Sensor Sensor { get; }

        /// <summary>
        /// The PIN each fixture is unlocked with; null lets a row ask for it.
        /// </summary>
        public string Pin { get; }

        public bool IsSaveProfileEnabled { get; }

        public BLEPushProgrammingBaseVM(IBaseView view, ToastMessage toastMessage, Sensor sensor, Profile profile, string pin, BLEFixturesRowsView fixturesView, ResourceDictionary resources, bool enableSaveProfile)
            : base(view, toastMessage)
        {
            Sensor = sensor;
            Profile = profile;
            Pin = pin;
            IsSaveProfileEnabled = enableSaveProfile;
            this.fixturesView = fixturesView;

            // Can run only with at least one fixture selected and no send under way; the condition
            // is re-checked when NotifyCanExecute is called, as onSelectionChanged and the send
            // loop do.
            sendCommand = new JalrotraCommand(sendToSelectedFixtures, () => selectedFixtures.Count > 0 && !IsSending);
            sendCommand.InitializeStyle(resources, "BLEPSendToSelectedDevices", "PushVLPButtonStyleHighlighted", "PushVLPButtonStyleHighlightedDisabled");

            RefreshCommand = new Command(refresh);
            SelectDeselectAllCommand = new Command(() =>
            {
                // With 3 fixtures listed and all 3 selected this deselects; any smaller selection,
                // including none, selects all.
                if (allSelected)
                {
                    fixturesView.DeselectAllFixtures();
                }
                else
                {
                    fixturesView.SelectAllFixtures();
                }
            });
            // Sensor and Profile can be null for the factory reset page, which is built with
            // saving disabled.
            SaveProfileCommand = new Command(() => NavigationFactory.OpenSaveNewProfile(View.Navigation, Sensor, Profile));
            DoneCommand = new Command(() => View.Navigation.PopToRootAsync());
        }

        public ICommand RefreshCommand { get; }
        public ICommand SelectDeselectAllCommand { get; }
        public ICommand SendToSelectedDevicesCommand => sendCommand;
        public ICommand SaveProfileCommand { get; }
        public ICommand DoneCommand { get; }

        private bool isLoading;
        public bool IsLoading
        {
            get => isLoading;
            // IsScanning is derived from IsLoading, so both are announced.
            private set { isLoading = value; notify(nameof(IsLoading)); notify(nameof(IsScanning)); }
        }

        /// <summary>The fixture list is loaded by a scan, so it is scanning while it loads.</summary>
        public bool IsScanning => IsLoading;

        private bool isEmptyList;
        public bool IsEmptyList
        {
            get => isEmptyList;
            private set { isEmptyList = value; notify(nameof(IsEmptyList)); }
        }

        private bool isSending;
        public bool IsSending
        {
            get => isSending;
            private set { isSending = value; notify(nameof(IsSending)); }
        }

        private string sendingStatusInfoText;
        public string SendingStatusInfoText
        {
            get => sendingStatusInfoText;
            private set { sendingStatusInfoText = value; notify(nameof(SendingStatusInfoText)); }
        }

        /// <summary>
        /// The outcome of the last fixture sent to, for the progress toast.
        /// </summary>
        public string ResultMessage { get; private set; }
        public bool ResultSuccess { get; private set; }

        /// <summary>
        /// The outcome of the whole send, for the finish toast.
        /// </summary>
        public string FinishMessage { get; private set; }
        public bool FinishSuccess { get; private set; }

        public string SelectDeselectAllText => allSelected ? Localization.DeselectAll : Localization.SelectAll;

        /// <summary>
        /// Compares counts only: with 2 of 2 fixtures selected it is true, and after a refresh both
        /// lists are empty, so it is false.
        /// </summary>
        private bool allSelected => selectedFixtures.Count > 0 && selectedFixtures.Count == fixtures.Count;

        public void OnAppearing()
        {
            // Subscribes before refresh starts the scan, so devices found by the first scan reach
            // onDeviceDiscovered.
            BluetoothAdapter.Instance.DeviceDiscoveredEvent += onDeviceDiscovered;
            refresh();
        }

        public void OnDisappearing()
        {
            // Unsubscribes first, so a device reported while the scan is stopping is not added to
            // a page that is no longer shown.
            BluetoothAdapter.Instance.DeviceDiscoveredEvent -= onDeviceDiscovered;
            BluetoothAdapter.Instance.StopScanningForDevicesAsync();
        }

        public void AddSelectedFixture(IDevice fixture)
        {
            // Called by the rows; every change re-checks the send command and the select-all
            // label.
            selectedFixtures.Add(fixture);
            onSelectionChanged();
        }

        public void RemoveSelectedFixture(IDevice fixture)
        {
            selectedFixtures.Remove(fixture);
            onSelectionChanged();
        }

        protected abstract List<BLECommand> GenerateCommands();

        protected override void OnIsSendingIdentifyCommandChanged()
        {
            fixturesView.NotifyRowsSendingStatus();
        }

        private void notify(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void onSelectionChanged()
        {
            sendCommand.NotifyCanExecute();
            notify(nameof(SelectDeselectAllText));
        }

        private async void refresh()
        {
            var adapter = BluetoothAdapter.Instance;
            // Example: refresh A takes number 1, and refresh B, started during A's scan, takes 2;
            // when A's await returns, 1 ≠ 2, so only B sets IsLoading and IsEmptyList.
            int scan = ++scanNumber;

            // Rows, fixtures and selection are all cleared before scanning, so no row is left
            // pointing at a device that was dropped from the lists.
            fixturesView.ClearFixtureRowItems();
            fixtures.Clear();
            selectedFixtures.Clear();
            onSelectionChanged();
            // Hides the empty view while the new scan runs.
            IsEmptyList = false;

            if (!await checkBleAvailable())
            {
                // Without Bluetooth the page shows the empty list instead of scanning.
                IsEmptyList = true;
                return;
            }

            if (adapter.IsScanningDevices)
            {
                // A scan still running is stopped before a new one starts.
                await adapter.StopScanningForDevicesAsync();
            }

            IsLoading = true;
            await adapter.StartScanningDevicesAsync();

            // A newer refresh owns the flags once it started its own scan.
            if (scan == scanNumber)
            {
                IsLoading = false;
                // If no device was discovered by the time the await returns, the empty view is
                // shown.
                IsEmptyList = fixtures.Count == 0;
            }
        }

        private void onDeviceDiscovered(IDevice device)
        {
            // The lists and row views are changed on the main thread, the same thread the command
            // handlers that clear them run on.
            Device.BeginInvokeOnMainThread(() =>
            {
                fixtures.Add(device);
                fixturesView.AddFixtureRowItem(device);
                notify(nameof(SelectDeselectAllText));
            });
        }

        private async void sendToSelectedFixtures()
        {
            if (!await checkBleAvailable())
                return;

            // Stops discovery before connecting; the listed fixtures stay as they are.
            await BluetoothAdapter.Instance.StopScanningForDevicesAsync();

            // IsSending disables the send command, and the rows read it to disable their identify
            // buttons.
            IsSending = true;
            sendCommand.NotifyCanExecute();
            fixturesView.NotifyRowsSendingStatus();

            // Works on a copy, so selection changes made during sending do not change the loop.
            var devices = selectedFixtures.ToList();
            int succeeded = 0;
            for (int i = 0; i < devices.Count; i++)
            {
                var device = devices[i];
                // The format gets the display name, the position counted from 1 and the total: the
                // second of five fixtures gives 2 and 5.
                SendingStatusInfoText = string.Format(Localization.BLESendingStatus, device.DisplayName, i + 1, devices.Count);
                // null clears the row's earlier result while this fixture is being sent.
                fixturesView.SetFixtureResultIndicator(device, null);

                var connection = createConnection(new SendCommandsConnection(device, connectionErrorCallback));
                // GenerateCommands is called once per fixture, so each connection gets its own
                // list.
                await connection.Execute(GenerateCommands());
                onConnectionFinished(connection);

                // A failed fixture is counted and marked but does not stop the loop.
                bool success = !connection.IsError;
                if (success)
                    succeeded++;
                fixturesView.SetFixtureResultIndicator(device, success);

                ResultSuccess = success;
                ResultMessage = string.Format(success ? Localization.BLEFixtureProgrammed : Localization.BLEFixtureNotProgrammed, device.DisplayName);
                notify(nameof(ResultMessage));
            }

            // Example: 4 of 5 succeed, so FinishSuccess is false and the message gets 4 and 5.
            FinishSuccess = succeeded == devices.Count;
            FinishMessage = string.Format(Localization.BLEProgrammingFinished, succeeded, devices.Count);
            notify(nameof(FinishMessage));

            IsSending = false;
            sendCommand.NotifyCanExecute();
            fixturesView.NotifyRowsSendingStatus();
        }
    }

    /// <summary>
    /// Sends a profile's settings. The profile may be null (the device-type test and the
    /// diagnostics list only list fixtures); then rows ask for the PIN.
    /// </summary>
    public class BLEPushProgrammingProfileVM : BLEPushProgrammingBaseVM
    {
        public override bool SelectDeselectAllEnabled => true;

        /// <summary>
        /// A null profile passes a null PIN, so the rows ask for one.
        /// </summary>
        public BLEPushProgrammingProfileVM(IBaseView view, ToastMessage toastMessage, Sensor sensor, Profile profile, BLEFixturesRowsView fixturesView, ResourceDictionary resources, bool enableSaveProfile)
            : base(view, toastMessage, sensor, profile, profile?.Pin, fixturesView, resources, enableSaveProfile)
        { }

        protected override List<BLECommand> GenerateCommands()
        {
            return CommandGenerator.GenerateBLECommands(Profile);
        }
    }

    /// <summary>
    /// Restores the selected fixtures' factory settings; there is no profile to save.
    /// </summary>
    public class BLEPushProgrammingFactoryResetVM : BLEPushProgrammingBaseVM
    {
        public override bool SelectDeselectAllEnabled => true;

        public BLEPushProgrammingFactoryResetVM(IBaseView view, ToastMessage toastMessage, string pin, BLEFixturesRowsView fixturesView, ResourceDictionary resources)
            : base(view, toastMessage, null, null, pin, fixturesView, resources, false)
        { }

        protected override List<BLECommand> GenerateCommands()
        {
            // Uses the PIN given to the constructor, the same one the rows use.
            return CommandGenerator.GenerateBLEFactoryResetCommands(Pin);
        }
    }
}
