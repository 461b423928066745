/*
 * Base for BLE programming screens: it keeps a list of the connections it opens so that all of
 * them can be torn down when the page is popped or when any connection reports an error.
 * Subclasses register each new connection with createConnection and drop it with
 * onConnectionFinished once its work is awaited. The identify flow first runs checkBleAvailable,
 * then raises IsSendingIdentifyCommand while toggle commands run over a SendCommandsConnection,
 * and shows a toast only if no error occurred. Errors arrive through connectionErrorCallback,
 * which destroys every tracked connection, raises ErrorCallbackEvent, clears the sending flag and
 * shows the error unless the page was popped.
 */
using System;
using ZalviRen.VLP.Bluetooth;
using ZalviRen.VLP.Controls;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalviRen.VLP.Exceptions;
using ZalviRen.VLP.LightProtocol;
using ZalviRen.VLP.LightProtocol.Commands;
using ZalviRen.VLP.Strings;
using ZalviRen.VLP.Utils;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace ZalviRen.VLP.ViewModels
{
    public abstract class BLEBaseProgrammingVM
    {
        /// <summary>
        /// Raised by connectionErrorCallback with the failing device and exception, before the view
        /// shows its own error.
        /// </summary>
        public event ErrorCallback<object> ErrorCallbackEvent;

        public abstract bool SelectDeselectAllEnabled { get; }

        protected IBaseView View { get; private set; }

        protected ToastMessage ToastMessage { get; set; }

        private bool sendingIdentifyCommand = false;
        /// <summary>
        /// The setter calls OnIsSendingIdentifyCommandChanged on every assignment, even if the
        /// value does not change, so subclasses can update their UI.
        /// </summary>
        public bool IsSendingIdentifyCommand
        {
            get
            {
                return sendingIdentifyCommand;
            }
            set
            {
                sendingIdentifyCommand = value;
                OnIsSendingIdentifyCommandChanged();
            }
        }

        /// <summary>
        /// Set by OnPopped; once it is true, connection errors no longer reach View.OnError.
        /// </summary>
        private bool popped = false;

        /// <summary>
        /// Holds connections that were opened through createConnection and are not yet finished or
        /// destroyed.
        /// </summary>
        private List<Connection> activeConnections = new List<Connection>();

        public BLEBaseProgrammingVM(IBaseView view, ToastMessage toastMessage)
        {
            View = view;
            ToastMessage = toastMessage;

            DataManager.DefaultManager.SyncBLEDeviceCustomNames();
        }

        /// <summary>
        /// Returns the same instance it was given, so a call can wrap `new ...` directly and keep
        /// the concrete type.
        /// </summary>
        protected T createConnection<T>(T connection) where T : Connection
        {
            activeConnections.Add(connection);
            Logger.D($"Create connection, active connections: {activeConnections.Count}");

            return connection;
        }

        /// <summary>
        /// If destroyAllConnections already cleared the list, List.Remove just returns false and
        /// nothing else happens.
        /// </summary>
        protected void onConnectionFinished(Connection connection)
        {
            activeConnections.Remove(connection);
            Logger.D($"On connection finished, active connections: {activeConnections.Count}");
        }

        protected virtual void OnIsSendingIdentifyCommandChanged()
        { }

        /// <summary>
        /// Checks run in order: the adapter exists, the adapter is On or TurningOn, then
        /// permission. The first check that fails shows its dialog and returns false.
        /// </summary>
        protected async Task<bool> checkBleAvailable()
        {
            var adapter = BluetoothAdapter.Instance;
            if (!adapter.IsAvailable)
            {
                await View.ShowMessageDialog(
                    Localization.Error,
                    Localization.BluetoothNotAvailable,
                    Localization.OK);
                return false;
            }
            else if (adapter.State != State.On && adapter.State != State.TurningOn)
            {
                await View.ShowMessageDialog(
                    Localization.Error,
                    Localization.BluetoothNotEnabled,
                    Localization.OK);
                return false;
            }

            // Only on Android does permission start false, which triggers a location permission
            // request. Other platforms pass this check directly.
            bool permission = Device.RuntimePlatform == Device.Android ? false : true;

            if (!permission)
            {
                permission = await UIUtils.RequestPermission(Permission.Location);
            }

            if (!permission)
            {
                await View.ShowMessageDialog(
                Localization.Error,
                Localization.NoBleLocationPermission,
                Localization.OK);
                return false;
            }

            return true;
        }

        public virtual void OnPopped()
        {
            popped = true;
            destroyAllConnections();
        }

        public async Task OnIdentifyClicked(IDevice device, string pinCode)
        {
            bool bleAvailable = await checkBleAvailable();

            if (!bleAvailable)
                return;

            IsSendingIdentifyCommand = true;

            // If the error callback fires during Execute, every connection is destroyed and the
            // flag is cleared there as well.
            var connection = createConnection(new SendCommandsConnection(device, connectionErrorCallback));

            List<BLECommand> commands = CommandGenerator.CreateIdentificationModeToggleCommand(pinCode); 

            await connection.Execute(commands);

            onConnectionFinished(connection);

            IsSendingIdentifyCommand = false;
            
            // On error the failure was already reported through connectionErrorCallback, so no
            // toast is shown.
            if (!connection.IsError)
            {
                ToastMessage?.Show(3000, Localization.BLEIdentifySignalSentOn);
            }
        }

        protected void connectionErrorCallback(IDevice device, Exception e)
        {
            destroyAllConnections();

            ErrorCallbackEvent?.Invoke(device, e);
            IsSendingIdentifyCommand = false;

            if (!popped)
                View.OnError(new BLEException(e), true);
        }

        /// <summary>
        /// Asks each tracked connection to destroy itself and then empties the list, so a later
        /// onConnectionFinished finds nothing to remove.
        /// </summary>
        private void destroyAllConnections()
        {
            foreach (var connection in activeConnections)
            {
                connection.DestroyAsync();
            }
            activeConnections.Clear();
        }
    }
}
