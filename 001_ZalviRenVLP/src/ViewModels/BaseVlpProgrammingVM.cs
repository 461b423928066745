/*
 * Sends VLP commands as light through the camera. The send command asks for camera permission,
 * opens the camera, passes the commands produced by the subclass to a VLPTransmitter built over a
 * LightDataSender, and then calls OnVlpSendSuccess. A sending flag disables the command while a
 * transmission runs. Subclasses can take over a click through OnSendCommandClicked. Initialize
 * must be given the page resources so the button gets its styles.
 */
using System.Collections.Generic;
using System.Windows.Input;
using ZalviRen.VLP.Camera;
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.LightProtocol;
using ZalviRen.VLP.LightProtocol.Commands;
using ZalviRen.VLP.Strings;
using ZalviRen.VLP.Utils;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace ZalviRen.VLP.ViewModels
{
    public abstract class BaseVlpProgrammingVM
    {
        private CameraHelper camera;
        private JalrotraCommand sendCommand;
        /// <summary>
        /// True while a transmission runs. The command's can-execute test returns !sending, and
        /// NotifyCanExecute follows each change so the button state refreshes.
        /// </summary>
        private bool sending;

        public ICommand SendCommand
        {
            get
            {
                return sendCommand;
            }
        }

        public BaseVlpProgrammingVM(IBaseView view)
        {
            camera = new CameraHelper(DependencyService.Get<ICamera>());
            sendCommand = new JalrotraCommand(
                async () =>
                {
                    // When the hook returns true, the send is skipped entirely: the flag is not
                    // set and the camera is not touched.
                    if (OnSendCommandClicked())
                        return;

                    sending = true;
                    sendCommand.NotifyCanExecute();

                    try
                    {
                        if (!await UIUtils.RequestPermission(Permission.Camera))
                        {
                            throw new NoPermissionException();
                        }

                        if (!camera.Open())
                        {
                            throw new NoCameraConnectionException();
                        }

                        // A new transmitter is built for each click, wrapping the camera that was
                        // just opened.
                        var transmitter = new VLPTransmitter(new LightDataSender(camera));

                        await transmitter.Transmit(GenerateVlpCommands());

                        OnVlpSendSuccess();
                    }
                    catch (NoCameraConnectionException)
                    {
                        await view.ShowMessageDialog(
                            Localization.Error,
                            Localization.CameraFail,
                            Localization.OK);
                    }
                    catch (NoPermissionException)
                    {
                        await view.ShowMessageDialog(
                            Localization.Error,
                            Localization.NoCameraPermission,
                            Localization.OK);
                    }
                    catch (Exceptions.CameraClosedException)
                    {  }
                    finally
                    {
                        // Runs on every outcome, including a CameraClosedException, which is
                        // caught with no dialog. It closes the camera, clears the flag and
                        // re-enables the button.
                        camera.Close();

                        sending = false;
                        sendCommand.NotifyCanExecute();
                    }
                }, 
                () => !sending);
        }

        /// <summary>
        /// The default returns false, so the send goes ahead unless a subclass handles the click
        /// itself.
        /// </summary>
        protected virtual bool OnSendCommandClicked()
        {
            return false;
        }

        public void Initialize(ResourceDictionary resources)
        {
            sendCommand.InitializeStyle(
                resources, 
                "PushVLPSendButton", 
                "PushVLPButtonStyleHighlighted", 
                "PushVLPButtonStyleHighlightedDisabled");
        }

        /// <summary>
        /// Only closes the camera. A send that is still in progress will still reach its finally
        /// block.
        /// </summary>
        public void OnPopped()
        {
            camera.Close();
        }

        /// <summary>
        /// Called only after Transmit completes without throwing.
        /// </summary>
        protected abstract void OnVlpSendSuccess();
        protected abstract List<VLPCommand> GenerateVlpCommands();
    }
}
