/*
 * View model of one fixture row in a push-programming list. Identify, diagnostics and rename each
 * go through withPin. With a PIN from the page it calls OnPinEntered at once; without one it opens
 * the row's PIN dialog with a request code, which OnPinEntered later takes together with a PIN to
 * choose the action. The row also mirrors the page's sending state onto its identify button and
 * shows the last send result as success or failure flags.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using ZalviRen.VLP.Bluetooth;
using ZalviRen.VLP.Controls;
using Xamarin.Forms;

namespace ZalviRen.VLP.ViewModels
{
    /// <summary>
    /// One fixture row: its name, signal and last result, and its identify, diagnostics and rename
    /// actions. An action needing the PIN uses the row's PIN, or asks for it in the row's PIN
    /// dialog when the row has none.
    /// </summary>
    public class FixtureRowItemVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Request codes carried through the PIN dialog to OnPinEntered, telling it which action
        /// the PIN was asked for.
        /// </summary>
        private const int REQUEST_IDENTIFY = 1;
        private const int REQUEST_DIAGNOSTICS = 2;
        private const int REQUEST_EDIT_NAME = 3;

        public event PropertyChangedEventHandler PropertyChanged;

        public event Action OnIdentifyTriggered;

        private FixtureRowItem row;
        private INavigation navigation;
        private BLEPushProgrammingBaseVM vm;
        private IDevice fixture;
        private JalrotraButton identifyButton;
        private string pinCode;

        public FixtureRowItemVM(FixtureRowItem row, INavigation navigation, BLEPushProgrammingBaseVM vm, IDevice fixture, JalrotraButton identifyButton, bool enableDiagnostics, string pinCode)
        {
            this.row = row;
            this.navigation = navigation;
            this.vm = vm;
            this.fixture = fixture;
            this.identifyButton = identifyButton;
            this.pinCode = pinCode;
            IsDiagnosticsEnabled = enableDiagnostics;

            ShowFullNameCommand = new Command(() => row.ShowNamePopup(Name));
            IdentifyCommand = new Command(() => withPin(REQUEST_IDENTIFY));
            DiagnosticsCommand = new Command(() => withPin(REQUEST_DIAGNOSTICS));
            // Only a fixture that takes a new name needs the PIN; other names are kept by the app.
            EditNameCommand = new Command(() =>
            {
                if (fixture.IsNameChangingSupported)
                    withPin(REQUEST_EDIT_NAME);
                else
                    OnPinEntered(REQUEST_EDIT_NAME, pinCode);
            });

            // Sets the identify button's state at creation, so it matches the page's sending state
            // from the start.
            NotifySendingStatus();
        }

        public ICommand ShowFullNameCommand { get; }
        public ICommand IdentifyCommand { get; }
        public ICommand DiagnosticsCommand { get; }
        public ICommand EditNameCommand { get; }

        public string Name => fixture.DisplayName;

        public bool IsDiagnosticsEnabled { get; }

        public bool ConnectionSuccess { get; private set; }

        public bool ConnectionFail { get; private set; }

        /// <summary>
        /// Four bars from -60 dBm up, one fewer each 10 dBm below.
        /// </summary>
        public string SignalIcon
        {
            get
            {
                // Example: -60 gives 4 bars, -65 gives 3, -75 gives 2, and -85 gives 1; every
                // value below -80 stays at 1.
                int bars = fixture.Rssi >= -60 ? 4 : fixture.Rssi >= -70 ? 3 : fixture.Rssi >= -80 ? 2 : 1;
                return "ic_signal_" + bars + ".png";
            }
        }

        public void SetConnectionResultIndicator(bool? success)
        {
            // true sets success, false sets fail, and null clears both, as the send loop does
            // before each fixture.
            ConnectionSuccess = success == true;
            ConnectionFail = success == false;
            notify(nameof(ConnectionSuccess));
            notify(nameof(ConnectionFail));
        }

        /// <summary>
        /// No identify while the page is sending.
        /// </summary>
        public void NotifySendingStatus()
        {
            identifyButton.IsEnabled = !vm.IsSending && !vm.IsSendingIdentifyCommand;
        }

        public async void OnPinEntered(int requestCode, string pin)
        {
            switch (requestCode)
            {
                case REQUEST_IDENTIFY:
                    // Raised before the identify command is sent, and on every identify request.
                    OnIdentifyTriggered?.Invoke();
                    await vm.OnIdentifyClicked(fixture, pin);
                    break;
                case REQUEST_DIAGNOSTICS:
                    NavigationFactory.OpenBLEFixtureDiagnostics(navigation, vm.Sensor, fixture, pin);
                    break;
                case REQUEST_EDIT_NAME:
                    // The callback re-announces Name, so the row shows the new display name after
                    // a rename.
                    NavigationFactory.OpenBLEDeviceNameEdit(navigation, fixture, () => notify(nameof(Name)), pin);
                    break;
            }
        }

        private void withPin(int requestCode)
        {
            // Only null asks for the PIN; an empty string is passed on as the PIN.
            if (pinCode == null)
                row.OpenPinDialog(requestCode);
            else
                OnPinEntered(requestCode, pinCode);
        }

        private void notify(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
