/*
 * View models for a page that sends VLP commands. The shared base adds save-profile and go-home
 * commands, plus a success toast, on top of BaseVlpProgrammingVM. Each subclass supplies the list
 * to send through GenerateVlpCommands. The profile variant builds the commands from its profile.
 * The factory-reset variant builds them from a PIN, passes a null sensor and profile, and turns
 * saving off.
 */
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.LightProtocol;
using ZalviRen.VLP.LightProtocol.Commands;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Strings;
using Plugin.Connectivity;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalviRen.VLP.ViewModels {
    public abstract class PushVlpPageBaseVM : BaseVlpProgrammingVM {

        public bool IsSaveProfileEnabled { get; }

        IBaseView view;
        ToastMessage toast;
        Sensor sensor;

        protected Profile profile { get; set; }

        public PushVlpPageBaseVM(IBaseView view, ToastMessage toast, Sensor sensor, Profile profile, bool enableSaveProfile) : base(view) {
            this.view = view;
            this.toast = toast;
            this.sensor = sensor;
            this.profile = profile;
            this.IsSaveProfileEnabled = enableSaveProfile;
        }

        /// <summary>
        /// A new Command is built on every read; it opens the save page for the stored sensor and
        /// profile.
        /// </summary>
        public ICommand SaveProfileCommand {
            get {
                return new Command(() => {
                    NavigationFactory.OpenSaveNewProfile(view.Navigation, sensor, profile);
                });
            }
        }

        /// <summary>
        /// Pops the whole navigation stack back to its root page.
        /// </summary>
        public ICommand GoHomeCommand {
            get {
                return new Command(() => {
                    view.Navigation.PopToRootAsync();
                });
            }
        }

        /// <summary>
        /// Runs after the base class reports a successful send and shows a toast for 3000.
        /// </summary>
        protected override void OnVlpSendSuccess() {
            toast.Show(3000, Strings.Localization.VLPSentSuccess);
        }
    }

    public class PushVlpPageProfileVM : PushVlpPageBaseVM {
        public PushVlpPageProfileVM(IBaseView view, ToastMessage toast, Sensor sensor, Profile profile, bool enableSaveProfile) : base(view, toast, sensor, profile, enableSaveProfile) {}

        protected override List<VLPCommand> GenerateVlpCommands() {
            return CommandGenerator.GenerateVLPCommands(profile);
        }
    }

    public class PushVlpPageFactoryResetVM : PushVlpPageBaseVM {

        string pin;

        /// <summary>
        /// A reset has no sensor or profile, so saving is disabled, and SaveProfileCommand would
        /// pass nulls here.
        /// </summary>
        public PushVlpPageFactoryResetVM(IBaseView view, ToastMessage toast, string pin) : base(view, toast, null, null, false) {
            this.pin = pin;
        }

        protected override List<VLPCommand> GenerateVlpCommands() {
            return CommandGenerator.GenerateVLPFactoryReset(pin);
        }
    }
}
