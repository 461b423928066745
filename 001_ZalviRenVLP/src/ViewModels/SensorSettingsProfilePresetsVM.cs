/*
 * Backs the profile-presets page. It holds the chosen profile, loads that profile's full data
 * through a nested loader, and lets the user switch to another profile when a sensor and profile
 * type are known. A switch goes from SwitchProfileCommand to the profile list selector, whose
 * callback hands the picked profile to the loader. On success the loader replaces Profile, raises
 * OnProfileSelectedEvent, stores the profile's pin for the sensor and refreshes every bound
 * property. LoadProfile must be set before each LoadDataAsync call, because the loader reads it
 * when a load starts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Threading.Tasks;
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Utils;
using Xamarin.Forms;
using System.Windows.Input;

namespace ZalviRen.VLP.ViewModels
{
    public class SensorSettingsProfilePresetsVM :  BaseProfileVM, INotifyPropertyChanged
    {
        private Sensor sensor;
        private FullProfileLoader profileLoader;
        private ProfileType? profileType;

        public delegate void OnProfileSelected();
        public event OnProfileSelected OnProfileSelectedEvent;

        /// <summary>
        /// Starts with an UninitializedProfile placeholder, so nothing is loaded until a profile is
        /// picked; the known profile type turns switching on.
        /// </summary>
        public SensorSettingsProfilePresetsVM(IBaseView view, Sensor sensor, ProfileType profileType) : this(view, sensor, new UninitializedProfile(sensor), profileType)
        {
        }

        /// <summary>
        /// Takes the sensor from the profile; with no profile type, switching stays off and the pin
        /// is never saved on load.
        /// </summary>
        public SensorSettingsProfilePresetsVM(IBaseView view, Profile profile) : this(view, profile.Sensor, profile, null)
        {
        }

        private  SensorSettingsProfilePresetsVM(IBaseView view, Sensor sensor, Profile profile, ProfileType? profileType) :
            base(profile)
        {
            this.sensor = sensor;
            this.profileType = profileType;

            PhotoCellMode? mode = profile.PhotoCellMode;
            // True only for an explicit Disabled mode; the HasValue check keeps a null mode from
            // matching through its default value.
            if (mode.GetValueOrDefault() == PhotoCellMode.Disabled && mode.HasValue)
            {
                profile.CalibrationFc = null;
            }

            profileLoader = new FullProfileLoader(view, this);
            profileLoader.LoadProfile = profile;

            if (sensor != null && profileType != null)
            {
                IsProfileSwitchingAllowed = true;
                SwitchProfileCommand = new Command(() =>
                {
                    NavigationFactory.OpenProfileListSelector(view.Navigation, sensor, profileType.Value, OnProfileSwitched);
                });
            }
            else
            {
                IsProfileSwitchingAllowed = false;
            }

            // Avoids empty profile error
            if (!(profile is UninitializedProfile))
            {
                profileLoader.LoadDataAsync(false);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Callback from the profile list selector: it points the loader at the picked profile and
        /// reloads, which ends in onLoadSuccess.
        /// </summary>
        private void OnProfileSwitched(Profile profile)
        {
            profileLoader.LoadProfile = profile;
            profileLoader.LoadDataAsync(false);
        }
    
        public bool IsProfileSwitchingAllowed { get; private set; }
        public string ProfileName { get { return Profile.Name; } }
        public bool IsProfileSelected { get { return !(Profile is UninitializedProfile); } }

        public ICommand SwitchProfileCommand { get; set; }

        #region Helpers
        /// <summary>
        /// Adapts BaseDataLoadVM to load one given profile's full data and push the result back
        /// into the owning view model.
        /// </summary>
        class FullProfileLoader : BaseDataLoadVM<Profile>
        {
            private SensorSettingsProfilePresetsVM vm;

            public Profile LoadProfile { get; set; }

            public FullProfileLoader(IBaseView view, SensorSettingsProfilePresetsVM vm): base(view, false)
            {
                this.vm = vm;
            }

            /// <summary>
            /// Reports no loaded profile as empty.
            /// </summary>
            protected override bool IsEmptyResult(Profile result)
            {
                return false;
            }

            protected async override Task<Profile> loadDataAsyncImpl(bool silentUpdate)
            {
                var profile = LoadProfile;
                // With no profile set the load yields null, which onLoadSuccess ignores.
                if (profile == null) return null;

                await DataManager.DefaultManager.LoadFullProfileAsync(profile);
                // Returns the same instance that was passed to the data manager.
                return profile;
            }

            protected override void onLoadSuccess(Profile result)
            {
                if (result == null) return;

                vm.Profile = result;

                // The event and the pin save run only when something has subscribed.
                if (vm.OnProfileSelectedEvent != null)
                {
                    vm.OnProfileSelectedEvent();

                    // Save pin on the sensor
                    if (vm.profileType != null)
                    {
                        // A BLE profile type stores the pin with the flag true; any other type
                        // stores it with the flag false.
                        DataManager.DefaultManager.SetSensorPin(vm.profileType == ProfileType.BLE, result.Pin);
                    }
                }

                // An empty property name tells bindings that every property may have changed,
                // which covers ProfileName and IsProfileSelected.
                vm.onPropertyChanged(String.Empty);
            }
        }
        #endregion
    }
}
