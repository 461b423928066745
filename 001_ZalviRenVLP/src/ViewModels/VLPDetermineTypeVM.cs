/*
 * Drives a test of whether a sensor responds to a VLP signal. A send request made without a PIN
 * opens the PIN dialog. SendVLPSignal validates the entered PIN, saves it as the non-BLE PIN and
 * executes SendCommand, and GenerateVlpCommands supplies curtsy commands built from that PIN.
 * After a successful send, the user's answer selects either the sensor settings page or the
 * incompatible-device page.
 */
using ZalviRen.VLP.Exceptions;
using ZalviRen.VLP.LightProtocol;
using ZalviRen.VLP.LightProtocol.Commands;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Strings;
using ZalviRen.VLP.Views;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalviRen.VLP.ViewModels
{
    internal class VLPDetermineTypeVM : BaseVlpProgrammingVM
    {
        private VLPDetermineType view;

        private Sensor sensor;
        private string pinCode;

        public VLPDetermineTypeVM(VLPDetermineType view, Sensor sensor) : base(view)
        {
            this.view = view;
            this.sensor = sensor;
        }

        /// <summary>
        /// A new Command is created on each read of this property.
        /// </summary>
        public ICommand OpenVLPNotWorking =>
            new Command(() =>
            {
                view.Navigation.PushAsync(NavigationFactory.CreateIncompatibleDevice(sensor));
            });

        /// <summary>
        /// Opens the PIN dialog and reports true while no PIN has been accepted; reports false once
        /// one is stored.
        /// </summary>
        protected override bool OnSendCommandClicked()
        {
            if (pinCode == null)
            {
                view.OpenPinDialog();
                return true;
            }

            return false;
        }

        public void SendVLPSignal(string pinCode)
        {
            // Requires at least three characters; longer PINs pass this check.
            if (string.IsNullOrEmpty(pinCode) || pinCode.Length < 3)
            {
                view.OnError(new JalrotraException("PinDialogTooShortEntry"), true);
                return;
            }

            try
            {
                // Parsed only so that non-numeric input ends in the catch below; the value is
                // discarded.
                int.Parse(pinCode);

                // Stored before sending so that GenerateVlpCommands uses it; once it is set,
                // OnSendCommandClicked no longer opens the dialog.
                this.pinCode = pinCode;

                DataManager.DefaultManager.SetSensorPin(false, pinCode);

                SendCommand.Execute(null);
            }
            catch
            {
                // Any exception in the try block is reported as invalid input, including one
                // thrown by SendCommand.Execute.
                view.OnError(new System.Exception("invalid input"), true);
            }
        }

        protected override List<VLPCommand> GenerateVlpCommands()
        {
            return CommandGenerator.GenerateVLPCurtsyCommand(pinCode);
        }

        protected override async void OnVlpSendSuccess()
        {
            // After a successful send the user confirms whether the sensor reacted; only a yes
            // opens the sensor settings, a no the incompatible-device page.
            if (await view.ShowConfirmMessageDialog(Localization.VLPTestDialogTitle, Localization.VLPTestDialogMessage, Localization.VLPTestDialogYes, Localization.VLPTestDialogNo))
            {
                NavigationFactory.OpenVLPSettings(view.Navigation, sensor);
            }
            else
            {
                OpenVLPNotWorking.Execute(null);
            }
        }
    }
}
