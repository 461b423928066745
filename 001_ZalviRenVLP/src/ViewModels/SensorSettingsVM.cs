/*
 * Coordinates a sensor settings screen with three pages: custom settings (0), profile presets (1)
 * and factory reset (2). It owns the page index, asks the view to inflate pages, and routes the
 * single start-programming command to the open page's child view model. As a result, the same
 * button opens programming with a custom or preset profile, or opens factory reset. Option,
 * profile and pin changes in the children each end in NotifyCanExecute, so the button's enabled
 * state and style follow. Initialize must be called with the page's resources for the button style
 * to be applied.
 */
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Utils;
using ZalviRen.VLP.Views;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalviRen.VLP.ViewModels
{
    class SensorSettingsVM : INotifyPropertyChanged
    {

        #region Constructor
        SensorSettings view;
        Sensor sensor;
        bool isBle;
        INavigation navigation;
        SensorSettingsCustomVM customVM;
        SensorSettingsProfilePresetsVM profilePresetsVM;
        SensorSettingsFactoryResetVM factoryResetVM;
        JalrotraCommand startProgrammingCmd;

        public SensorSettingsVM(SensorSettings view, Sensor sensor, bool isBle, INavigation navigation, 
            SensorSettingsCustomVM customVM, SensorSettingsProfilePresetsVM profilePresetsVM, SensorSettingsFactoryResetVM factoryResetVM)
        {
            this.view = view;
            this.sensor = sensor;
            this.isBle = isBle;
            this.navigation = navigation;
            this.customVM = customVM;
            this.profilePresetsVM = profilePresetsVM;
            this.factoryResetVM = factoryResetVM;

            // Picking a profile moves to the presets page; option and pin changes only re-evaluate
            // whether programming is allowed.
            profilePresetsVM.OnProfileSelectedEvent += ProfilePresetsVM_OnProfileSelectedEvent;
            customVM.OptionsChangedEvent += () =>
            {
                 startProgrammingCmd.NotifyCanExecute();  
            };
            factoryResetVM.PinCodeChangedEvent += () =>
            {
                startProgrammingCmd.NotifyCanExecute();
            };

            OpenCustomPage = new Command(() => {
                Page = 0;
            });
            // Without a chosen profile the presets page is not shown and the profile selector
            // opens instead; a later pick reaches Page = 1 through OnProfileSelectedEvent.
            OpenProfilePresetsPage = new Command(() => {
                // Select profile first
                if (profilePresetsVM.IsProfileSelected)
                {
                    Page = 1;
                }
                else
                {
                    profilePresetsVM.SwitchProfileCommand.Execute(null);
                }
            });
            OpenFactoryResetPage = new Command(() => {
                Page = 2;
            });
          
            // Dispatches on the current page. The last argument to OpenProgrammingPage is true for
            // the custom profile and false for a preset, and any other page value does nothing.
            startProgrammingCmd = new JalrotraCommand(() => {
                if (page == 0 )
                {
                    NavigationFactory.OpenProgrammingPage(navigation, sensor, customVM.Profile, isBle, true);
                }
                else if (page == 1)
                {
                    NavigationFactory.OpenProgrammingPage(navigation, sensor, profilePresetsVM.Profile, isBle, false);
                }
                else if( page == 2)
                {
                    NavigationFactory.OpenFactoryResetPage(navigation, sensor, factoryResetVM.Pin, isBle);
                }
            },
            () =>
            {
                return IsProgrammingDeviceEnabled;
            });
        }

        public void Initialize(ResourceDictionary resources)
        {
            // Binds the dynamic resource StartProgrammingDeviceButton to either the enabled or the
            // disabled style from the application resources.
            startProgrammingCmd.InitializeStyle(resources, "StartProgrammingDeviceButton", 
                "StartProgrammingDeviceButtonEnabled", "StartProgrammingDeviceButtonDisabled");
        }
        #endregion

        #region API
        /// <summary>
        /// Resetting applies only on the custom page; on other pages the command does nothing.
        /// </summary>
        private void resetToDefault(object obj)
        {
            if( page == 0)
            {
                customVM.ResetToDefault();
            }
        }

        private void ProfilePresetsVM_OnProfileSelectedEvent()
        {
            view.RemoveProfilePresetsPage();

            // Goes to the next page
            Page = 1;
        }

        #endregion

        #region Properties

        int page;
        public int Page
        {
            get
            {
                return page;
            }
            // Pages change only through the Open commands and profile selection. Every set, even
            // to the same value, re-inflates the view, raises the three page flags and both
            // function flags, and then refreshes the start command.
            private set
            {
                page = value;
                view.InflatePage(value);

                onPropertyChanged("IsCustomPageOpened");
                onPropertyChanged("IsProfilePresetsPageOpened");
                onPropertyChanged("IsFactoryResetPageOpened");

                notifyProgrammingFunction();
                startProgrammingCmd.NotifyCanExecute();
            }
        }

        void notifyProgrammingFunction()
        {
            onPropertyChanged("IsResetAndProgrammingFunctionAvailable");
            onPropertyChanged("IsProgrammingFunctionAvailable");
        }

        public bool IsCustomPageOpened { get { return Page == 0; } }
        public bool IsProfilePresetsPageOpened { get { return Page == 1; } }
        public bool IsFactoryResetPageOpened { get { return Page == 2; } }


        public bool IsResetAndProgrammingFunctionAvailable { get {
                // For example, on page 0 with sensor edit mode enabled this is false;
                // OnEditModeChanged re-raises it when that mode flips.
                return Page == 0 && !EditMode.Instance.IsSensorSettingsEditEnabled;
            } }
        public bool IsProgrammingFunctionAvailable { get { return Page != 0 ;} }

        /// <summary>
        /// Page 1 is always enabled because the shown code reaches it only after a profile is
        /// chosen; unknown page values give false.
        /// </summary>
        public bool IsProgrammingDeviceEnabled
        {
            get
            {
                if(page == 0)
                {
                    return customVM.IsProgrammingEnabled;
                }
                else if( page == 1)
                {
                    return true;
                }
                else if( page == 2)
                {
                    return factoryResetVM.IsProgrammingEnabled;
                }
                return false;
            }
        }

        #endregion
     
        #region Commands
        public ICommand OpenCustomPage { get; }
        public ICommand OpenProfilePresetsPage { get; }
        public ICommand OpenFactoryResetPage { get; }

        /// <summary>
        /// A new Command is built on every read, and it forwards to resetToDefault.
        /// </summary>
        public ICommand ResetToDefault { get { return new Command(resetToDefault); } }
        public ICommand StartProgrammingDevices { get { return startProgrammingCmd; } }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// Called from outside when edit mode toggles, since IsResetAndProgrammingFunctionAvailable
        /// reads EditMode.Instance and is otherwise raised only on page changes.
        /// </summary>
        internal void OnEditModeChanged()
        {
            onPropertyChanged("IsResetAndProgrammingFunctionAvailable");
        }
    }
}
