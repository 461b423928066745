/*
 * Builds and opens the app's pages from one place: Create methods return a page for the caller to
 * show, while Open methods push it onto a given INavigation without awaiting the push. Pages with
 * costly setup go through OpenNavigationWithLoading, which either wraps a page factory in a
 * LoadingPageWrapper or builds the page at once. The login factories turn off animations through
 * IiOSUtils and CreateMainScreen turns them back on, so that toggle is state shared between them.
 * Every BLE page is preceded by onBleScreenOpen, which touches the Bluetooth adapter on iOS.
 */
using System;
using ZalviRen.VLP.Bluetooth;
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.iOSImpl;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Strings;
using ZalviRen.VLP.Utils;
using ZalviRen.VLP.ViewModels;
using ZalviRen.VLP.Views;
using Xamarin.Forms;

namespace ZalviRen.VLP
{
    public class NavigationFactory
    {
        /// <summary>
        /// Takes the target page as a factory so it is built only when needed. On the loading path,
        /// the wrapper receives the factory, the stack flag and the initializer, and decides when
        /// to call the factory. Otherwise the factory is called here and its page is pushed
        /// directly. pageInitialize is passed only on the wrapper path, so callers that need the
        /// same setup on the real page must also apply it inside the factory.
        /// </summary>
        static void OpenNavigationWithLoading(INavigation navigation, Func<Page> targetPage, bool stack, LoadingPageWrapper.PageInitialize pageInitialize)
        {
            if (LoadingPageWrapper.DoesPlatformNeedLoading())
            {
                navigation.PushAsync(new LoadingPageWrapper(targetPage, stack, pageInitialize));
            }
            else
            {
                navigation.PushAsync(targetPage());
            }
        }

        /// <summary>
        /// The returned push task is not awaited, so callers carry on before the page appears.
        /// </summary>
        static void PushModal(INavigation navigation, Page page)
        {
            JalrotraNavigationPage.SetShowModalBackIcon(page, true);
            // On iOS the page is shown modally inside its own JalrotraNavigationPage so it gets a
            // navigation bar; other platforms push onto the current stack. The back-icon flag is
            // set on the page before either branch so both paths carry it.
            if(Device.RuntimePlatform == Device.iOS)
            {
                navigation.PushModalAsync(new JalrotraNavigationPage(page));
            }
            else
            {
                navigation.PushAsync(page);
            }
        }

        /// <summary>
        /// Disables animations through the platform utility service when one is registered.
        /// DependencyService yields null where no implementation exists, and the check skips that
        /// case. Each login landing factory calls this before creating its page.
        /// </summary>
        static void onLoginPageOpened()
        {
            IiOSUtils utils = DependencyService.Get<IiOSUtils>();
            if (utils != null)
            {
                utils.AnimationsEnabled = false;
            }
        }

        /// <summary>
        /// The first page encountered when the app is first launched. For example, this is the first page ever seen by first time user
        /// or an existing user is uninstalls/reinstalls the app
        /// </summary>
        public static Page CreateFirstPage()
        {
            onLoginPageOpened();
            // The three landing factories differ only in the two flags passed to LoginLanding:
            // (true, true) here, (false, true) for the login landing and (false, false) for the
            // update-required landing.
            return new LoginLanding(true, true);
        }

        public static Page CreateLoginLanding()
        {
            onLoginPageOpened();
            return new LoginLanding(false, true);
        }

        public static Page CreateUpdateRequiredLanding()
        {
            onLoginPageOpened();
            return new LoginLanding(false, false);
        }

        public static Page CreateMainScreen()
        {
            // Reverses onLoginPageOpened by re-enabling animations once the main screen is
            // reached. If no utility service is registered, the page is still returned.
            IiOSUtils utils = DependencyService.Get<IiOSUtils>();
            if (utils != null)
            {
                utils.AnimationsEnabled = true;
            }
            return new MainPage();
        }

        public static Page CreateSensorsList()
        {
            return new SensorList();
        }

        public static Page CreateAboutPage()
        {
            return new AboutPage();
        }

        public static Page CreateAccountInfoPage()
        {
            return new MyAccount();
        }

        public static Page CreateProfileList()
        {
            ProfileList profileList = new ProfileList();
            // The centered title shows the subtitle string in TitleSubtitle mode, whereas
            // OpenProfileListSelector sets a title and a subtitle separately.
            JalrotraNavigationPage.SetCenterTitle(profileList, Localization.ProfileListSubtitle);
            JalrotraNavigationPage.SetCenterMode(profileList, JalrotraNavigationPage.CenterMode.TitleSubtitle);
            return profileList;
        }

        public delegate void OnResult<T>(T result);
        public delegate void ProfileSelected(Profile profile);

        public static void OpenProfileListSelector(INavigation navigation, Sensor sensor, ProfileType profileType, ProfileSelected callback)
        {
            // This initializer is given to the loading wrapper and is also called on the real
            // ProfileList inside the factory, so the header is the same whichever page is on
            // screen.
            LoadingPageWrapper.PageInitialize pageInit = (Page p) =>
            {
                JalrotraNavigationPage.SetCenterTitle(p, Localization.ProfileListTitle);
                JalrotraNavigationPage.SetCenterSubtitle(p, Localization.ProfileListSubtitle);
                JalrotraNavigationPage.SetCenterMode(p, JalrotraNavigationPage.CenterMode.TitleSubtitle);
            };
            OpenNavigationWithLoading(navigation, () =>
            {
                ProfileList profileList = new ProfileList(sensor, profileType);
                pageInit(profileList);
                // The selection callback is attached after construction, before the page is
                // returned for pushing.
                profileList.Callback = callback;
                return profileList;
            }, true, pageInit);
        }

        public static void OpenSensorCommunicationTypePickerPage(INavigation navigation, Sensor sensor)
        {
            navigation.PushAsync(new Views.CommunicationTypePicker(sensor));
        }

        public static void OpenSensorPage(INavigation navigation, Sensor sensor)
        {
            // BLE sensors first go to a communication-type picker; all other sensors open the
            // settings page directly with its BLE flag false.
            if(sensor.IsBLE)
            {
                OpenSensorCommunicationTypePickerPage(navigation, sensor);
            }
            else
            {
                OpenVLPSettings(navigation, sensor);
            }
        }

        public static void OpenBLE(INavigation navigation, Sensor sensor)
        {
            // In diagnostics mode the user picks a BLE communication type first; otherwise
            // settings open at once, exactly as OpenBLESettings does.
            if(DataManager.DefaultManager.IsDiagnosticsModeEnabled)
            {
                navigation.PushAsync(new BLECommunicationTypePicker(sensor));
            }
            else
            {
                OpenBLESettings(navigation, sensor);
            }
        }

        public static void OpenBLESettings(INavigation navigation, Sensor sensor)
        {
            // The second argument selects BLE (true) or VLP (false) settings; OpenVLPSettings
            // differs only by passing false.
            navigation.PushAsync(new SensorSettings(sensor, true));
        }

        public static void OpenVLPSettings(INavigation navigation, Sensor sensor)
        {
            navigation.PushAsync(new SensorSettings(sensor, false));
        }
        
        public static Page CreateProfileOverviewPage(Profile profile)
        {
            return new ProfileOverview(profile);
        }

        public static void OpenDuplicateProfile(INavigation navigation, Profile fullProfile, SaveNewProfileLoader.OnProfileSaved profileSavedCallback)
        {
            // Shown through PushModal, so iOS gets its own navigation bar. The save callback goes
            // to the page to report the duplicated profile.
            PushModal(navigation, new DuplicateProfile(fullProfile, profileSavedCallback));
        }

        public static void OpenFactoryResetPage(INavigation navigation, Sensor sensor, string pin, bool ble)
        {
            if (ble)
            {
                onBleScreenOpen();
                OpenNavigationWithLoading(navigation, () =>
                {
                    // The page receives a view-model factory rather than a view model. The lambda
                    // captures pin, so the PIN reaches BLEPushProgrammingFactoryResetVM when the
                    // page builds it from its own view, toast, list and resources.
                    return new BLEPushProgramming((IBaseView view, ToastMessage toast, BLEFixturesRowsView list, ResourceDictionary res)
                        => { return new BLEPushProgrammingFactoryResetVM(view, toast, pin, list, res); });
                }, true, BLEPushProgramming.PageInitialize);
            }
            else
            {
                // The non-BLE path pushes PushVlpPage immediately with no loading wrapper. It
                // gives the page the sensor and a view-model factory that captures pin.
                navigation.PushAsync(new PushVlpPage((IBaseView view, ToastMessage toast)
                    => { return new PushVlpPageFactoryResetVM(view, toast, pin); }, sensor));
            }
        }

        public static void OpenProgrammingPage(INavigation navigation, Sensor sensor, Profile profile, bool ble, bool enableSaveProfile)
        {
            if(ble)
            {
                onBleScreenOpen();
                OpenNavigationWithLoading(navigation, () =>
                {
                    // This uses the same construction as the factory-reset flow, but the view
                    // model captures sensor, profile and enableSaveProfile instead of a PIN.
                    return new BLEPushProgramming((IBaseView view, ToastMessage toast, BLEFixturesRowsView list, ResourceDictionary res)
                        => { return new BLEPushProgrammingProfileVM(view, toast, sensor, profile, list, res, enableSaveProfile); });
                }, true, BLEPushProgramming.PageInitialize);
            }
            else
            {
                navigation.PushAsync(new PushVlpPage((IBaseView view, ToastMessage toast)
                    => { return new PushVlpPageProfileVM(view, toast, sensor, profile, enableSaveProfile); }, sensor));
            }
        }

        public static void OpenSaveNewProfile(INavigation navigation, Sensor sensor, Profile profile)
        {
            OpenNavigationWithLoading(navigation, () =>
            {
                return new SaveNewProfile(sensor, profile);
            }, true, (Page p) => 
            {
                // SaveNewProfile.PageInitialize needs the sensor as well as the page, so this
                // lambda adapts it to the single-argument PageInitialize delegate by capturing
                // sensor.
                SaveNewProfile.PageInitialize(p, sensor);
            });
        }

        public static void OpenBLEDetermineDeviceType(INavigation navigation, Sensor sensor)
        {
            onBleScreenOpen();
            // Device-type detection goes through the loading path with the page's own static
            // initializer, unlike the diagnostics pages below, which are pushed directly.
            OpenNavigationWithLoading(navigation, () =>
            {
                return new BLEDetermineType(sensor);
            }, true, BLEDetermineType.PageInitialize);
        }

        public static void OpenBLEDiagnosticsDeviceList(INavigation navigation, Sensor sensor)
        {
            onBleScreenOpen();
            navigation.PushAsync(new BLEDiagnosticsDeviceList(sensor));
        }

        public static void OpenBLEFixtureDiagnostics(INavigation navigation, Sensor sensor, IDevice device, String pinCode)
        {
            onBleScreenOpen();
            navigation.PushAsync(new BLEFixtureDiagnostics(sensor, device, pinCode));
        }

        public static Page CreateVLPDetermineDeviceType(Sensor sensor)
        {
            return new VLPDetermineType(sensor);
        } 

        public static Page CreateIncompatibleDevice(Sensor sensor)
        {
            return new IncompatibleDevice(sensor);
        }

        public static Page CreateHelpPage(string helpFile)
        {
            return new HelpPage(helpFile);
        }

        public static void OpenHttpWebView(INavigation navigation, string title, string url)
        {
            navigation.PushAsync(new HttpWebView(title, url));
        }

        public static void OpenBLEDeviceNameEdit(INavigation navigation, IDevice device, Action actionDisplayNameChanged, string pinCode)
        {
            onBleScreenOpen();
            navigation.PushAsync(new BLEDeviceNameEdit(device, actionDisplayNameChanged, pinCode));
        }

        private static void onBleScreenOpen()
        {
            // Only on iOS is the adapter's State read; the value is discarded, so only what the
            // getter itself does matters here. This runs before each BLE page is pushed or
            // wrapped.
            if(Device.RuntimePlatform == Device.iOS)
            {
                _ = BluetoothAdapter.Instance.State;
            }
        }
    }
}
