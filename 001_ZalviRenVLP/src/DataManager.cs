/*
 * Keeps one shared manager that owns the signed-in user, an offline SQLite store of five sync
 * tables mirrored to a mobile backend, and the load and save of sensor and sensor-setting order.
 * Reads come from the local tables, and order lists are cached in SensorsData and
 * SensorSettingsData. Saves pull first, rewrite the local rows and then push all pending
 * operations. Pulls run inside AzureOperationRunner, and per-type pulled, purged and pull-failed
 * flags in Settings choose between full and incremental pulls and tell CheckSync what to retry
 * when the network comes back. Sign-in uses MSAL against B2C policies, and a ManualResetEventSlim
 * lets only one interactive flow run at a time.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Net.Http;
using System.IO;
using System.Linq.Expressions;
using System.Security.Cryptography;

using Xamarin.Forms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Plugin.Permissions;
using Microsoft.Identity.Client;
using ZalviRen.VLP.Models;
using Microsoft.WindowsAzure.MobileServices;
using ZalviRen.VLP.Azure;
using ZalviRen.VLP.Exceptions;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using ZalviRen.VLP.Utils;
using System.Threading.Tasks;
using ZalviRen.VLP.Strings;

namespace ZalviRen.VLP
{
    public class DataManager
    {
        /// <summary>
        /// Created by the first read of DefaultManager, or replaced by TestSetup with an instance
        /// that has no settings, client or tables.
        /// </summary>
        private static DataManager defaultInstance = null;
        /// <summary>
        /// Backing field for User; assign through the property so Settings and client.CurrentUser
        /// change together with it.
        /// </summary>
        private Models.User user;

        /// <summary>
        /// Query ids passed to PullAsync as incremental sync keys; passing null instead pulls every
        /// row again.
        /// </summary>
        private const string SENSOR_ORDER_QUERY_ID = "sensorsOrder";
        private const string SENSOR_SETTINGS_ORDER_QUERY_ID = "sensorsSettingsOrder";
        private const string BLE_DEVICE_NAME_QUERY_ID = "bleDeviceName";

        /// <summary>
        /// Shared by the MobileServiceClient and by SendAzureRequest; startAuthenticateAsync saves
        /// and restores its DnsRefreshTimeout around the interactive sign-in.
        /// </summary>
        private AzureHttpHandler azureHttpHandler = null;
        private MobileServiceClient client = null;
        private MobileServiceSQLiteStore store = null;

        /// <summary>
        /// These stay null if anything in the constructor's try block throws before GetSyncTable
        /// runs.
        /// </summary>
        private IMobileServiceSyncTable<Profile> profileTable = null;
        private IMobileServiceSyncTable<ProfileSetting> profileSettingsTable = null;
        private IMobileServiceSyncTable<SensorOrder> sensorOrderTable = null;
        private IMobileServiceSyncTable<SensorSettingsOrder> sensorSettingsOrderTable = null;
        private IMobileServiceSyncTable<BLEDeviceName> bleDeviceNameTable = null;

        /// <summary>
        /// Guard flags for the async void checks; a second call made while the first is still
        /// awaiting sees true and returns at once.
        /// </summary>
        private bool checkAppVersionInProgress = false;
        private bool userDetailsInProgress = false;

        public static DataManager DefaultManager
        {
            get
            {
                if (defaultInstance == null)
                {
                    defaultInstance = new DataManager();
                }
                return defaultInstance;
            }
        }

        public static void TestSetup()
        {
            // The int overload skips all setup, so Settings, client, store and every table are
            // left null on the test instance.
            defaultInstance = new DataManager(0);
        }

        public Models.Settings Settings { get; private set; }

        private Random random = null;
        /// <summary>
        /// Starts signalled so the first AuthenticateAsync can pass; AuthenticateAsync resets it
        /// while a flow runs and sets it again in finally, and CheckAppVersion shows no prompts
        /// while it is reset.
        /// </summary>
        private System.Threading.ManualResetEventSlim authenticationResetEventSlim = new System.Threading.ManualResetEventSlim(true);
        /// <summary>
        /// Cleared by LogOut and by a failed non-user login, and set again by any user-triggered
        /// login; while false, programmatic logins are refused.
        /// </summary>
        private bool allowProgramaticallyTriggeredLogin = true;

        private Random Random
        {
            get
            {
                if (random == null)
                {
                    random = new Random();
                }
                return random;
            }
        }

        /// <summary>
        /// The parameter only selects this empty overload.
        /// </summary>
        private DataManager(int dummy)
        {
        }

        private DataManager()
        {
            // Settings and client must exist before User is assigned, because the User setter
            // writes to both.
            Settings = new Models.Settings();
            azureHttpHandler = new AzureHttpHandler(this);
            client = new MobileServiceClient("https://api.example/", azureHttpHandler);

            // Restores the user saved in settings, if any; the setter writes it back and builds
            // client.CurrentUser from its id and token.
            User = User.CreateUserFromSettings(Settings);
            if (User != null)
            {
                // The call returns at its first await, so construction does not wait for the
                // details request.
                CheckUserDetailsAsync();
            }

            try
            {
                // The MSAL client is stored on ApplicationState, where InvokeAcquireToken and
                // LogOut use it for accounts and tokens.
                ApplicationState.Instance.AuthenticationClient = PublicClientApplicationBuilder.Create("00000000-0000-0000-0000-000000000000")
                    .WithRedirectUri("msal00000000-0000-0000-0000-000000000000://auth")
                    .WithB2CAuthority("https://login.example/tfp/tenant.example//B2C_1A_NCONFIGRP")
                    .Build();

                // The platform project supplies the database file location through
                // DependencyService.
                string path = DependencyService.Get<IAzureDatabase>().GetDatabaseFilePath();

                // Each model is defined on the store before the sync context is initialised with
                // it, since the SQLite store builds its tables from these definitions.
                store = new MobileServiceSQLiteStore(path);
                store.DefineTable<Profile>();
                store.DefineTable<ProfileSetting>();
                store.DefineTable<SensorOrder>();
                store.DefineTable<SensorSettingsOrder>();
                store.DefineTable<BLEDeviceName>();

                client.SyncContext.InitializeAsync(store);

                profileTable = client.GetSyncTable<Profile>();
                profileSettingsTable = client.GetSyncTable<ProfileSetting>();
                sensorOrderTable = client.GetSyncTable<SensorOrder>();
                sensorSettingsOrderTable = client.GetSyncTable<SensorSettingsOrder>();
                bleDeviceNameTable = client.GetSyncTable<BLEDeviceName>();
            }
            catch (Exception e )
            {
                // A failure here is only written to the console, and the store and tables that
                // were not yet created stay null.
                System.Console.WriteLine(e);
            }

            // On reconnect, networkConnectionChanged calls CheckSync so failed pushes and pulls
            // are retried.
            CrossConnectivity.Current.ConnectivityChanged += networkConnectionChanged;
        }

        private static readonly RandomNumberGenerator cryptoRandom = RandomNumberGenerator.Create();

        /// <summary>
        /// Each read draws a fresh random value, so the property returns a different number on
        /// every access.
        /// </summary>
        public int BLESecurityPackageCounter => NextPackageCounter();

        private static int NextPackageCounter()
        {
            // Four random bytes become an int, and masking off the sign bit gives 0 to
            // int.MaxValue, so 0x80000005 becomes 5.
            byte[] bytes = new byte[4];
            int value;
            do
            {
                cryptoRandom.GetBytes(bytes);
                value = BitConverter.ToInt32(bytes, 0) & int.MaxValue;
            } while (value == int.MaxValue);
            return value;
        }

        /// <summary>
        /// Fetches the server version info and acts on it only while the app is in the foreground
        /// and no sign-in flow holds the reset event.
        /// </summary>
        public async void CheckAppVersion()
        {
            Logger.D("Check app version, in progress: " + checkAppVersionInProgress.ToString());
            if (checkAppVersionInProgress)
            {
                return;
            }
            checkAppVersionInProgress = true;
            try
            {
                Models.Version version = await SendAzureRequest<Models.Version>("api/version");
                if (ApplicationState.Instance.IsForeground && authenticationResetEventSlim.IsSet)
                {
                    // A newer API version shows an alert, logs out and replaces the main page with
                    // the update-required landing. A newer application version only shows an
                    // alert. Any exception ends the check quietly, and finally clears the
                    // in-progress flag.
                    if (version.IsApiVersionNewer())
                    {
                        await Application.Current.MainPage?.DisplayAlert(null, Localization.NewApiVersionDescription, Localization.NewVersionButton);
                        await LogOut();
                        Application.Current.MainPage = NavigationFactory.CreateUpdateRequiredLanding();
                    }
                    else if (version.IsApplicationVersionNewer())
                    {
                        await Application.Current.MainPage?.DisplayAlert(null, Localization.NewApplicationVersionDescription, Localization.NewVersionButton);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                checkAppVersionInProgress = false;
            }
        }

        public async Task<string> GetBLEDeviceCustomName(string originalName)
        {
            // Reads only the local table; with no mapping row the device keeps its original name.
            List<string> names = await bleDeviceNameTable.Where(n => n.OriginalName == originalName).Select(n => n.CustomName).Take(1).ToListAsync();
            if(names.Count == 0)
            {
                return originalName;
            }else
            {
                return names[0];
            }
        }

        public async Task SaveBLEDeviceCustomName(string originalName, string customName)
        {
            // Pulls first when online so the edit is made against current rows; pull errors are
            // ignored so the change still goes into the local table and is pushed later.
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    await bleDeviceNameTable.PullAsync(shouldFullSync(AzureDataType.BLE_DEVICE_NAME, false) ? null : BLE_DEVICE_NAME_QUERY_ID, bleDeviceNameTable.CreateQuery());
                }
                catch
                {
                    // ignored
                }
            }

            bool sync = false;
            List<BLEDeviceName> currentItems = await bleDeviceNameTable.Where(n => n.OriginalName == originalName).Take(1).ToListAsync();
            // With an existing row, setting the custom name back to the original deletes the row
            // because no mapping is needed; otherwise the row is updated. With no row, a row is
            // inserted only if the names differ, so "A" renamed to "A" with no row changes nothing
            // and pushes nothing.
            if(currentItems.Count > 0)
            {
                currentItems[0].CustomName = customName;
                if(originalName == customName)
                {
                    await bleDeviceNameTable.DeleteAsync(currentItems[0]);
                }else
                {
                    await bleDeviceNameTable.UpdateAsync(currentItems[0]);
                }
                sync = true;
            }else if(originalName != customName)
            {
                await bleDeviceNameTable.InsertAsync(new BLEDeviceName(originalName, customName));
                sync = true;
            }

            if(sync)
            {
                await SyncToAzureAsync();
            }
        }

        public async void SyncBLEDeviceCustomNames()
        {
            // Pulls only the device-name table; no exception reaches the caller, and a failure
            // only sets the pull-failed flag.
            await SyncFromAzureAsync(AzureDataType.BLE_DEVICE_NAME, createAzureBLEDeviceNameSyncRunner(), false, false);
        }

        public void InvalidateSensorSettingOrdersCache()
        {
            // Clears the cached setting order so the next LoadSensorSettingOrders reads it again
            // from the local table.
            SensorSettingsData.Instance.ClearOrder();
        }

        public async Task<List<SensorSetting>> GetSensorSettingsAsync(int sensorId, int sensorType, bool sync)
        {
            // Both branches load the order for this sensor from the local table if it is not
            // cached yet. With sync, a background pull also starts; its runner clears the order
            // cache and broadcasts, so the list returned here reflects local data from before that
            // pull.
            if (sync)
            {
                await LoadSensorSettingOrders(sensorId, sensorType, false);
                SyncFromAzureAsync(AzureDataType.SENSORS_SETTINGS_ORDER, createAzureSensorSettingsOrderSyncRunner(), false, false);
            }else
            {
                await LoadSensorSettingOrders(sensorId, sensorType, false);
            }
            return SensorSettingsData.Instance.GetSettings(sensorId, sensorType);
        }

        public async Task SaveSensorSettingsOrderToAzure(int sensorId, int sensorType)
        {
            // Takes the current cached order and visibility for this sensor, which
            // MoveSensorSetting and SetSensorSettingVisibility have changed in memory.
            List<SensorSetting> write = SensorSettingsData.Instance.GetSettings(sensorId, sensorType);

            if (CrossConnectivity.Current.IsConnected)
                {
                    try
                    {
                    await sensorSettingsOrderTable.PullAsync(shouldFullSync(AzureDataType.SENSORS_SETTINGS_ORDER, false) ? null : SENSOR_SETTINGS_ORDER_QUERY_ID, sensorSettingsOrderTable.CreateQuery());
                }
                    catch
                    {
                        // ignored
                    }
                }
                //cleanup
                List<SensorSettingsOrder> sensorsSettingOrders = await sensorSettingsOrderTable.Where(s=> s.SensorId == sensorId && s.SensorType == sensorType).ToListAsync();
                // All rows for this sensor id and type are deleted and then one row is inserted
                // per setting. A failed delete becomes DatabaseWriteException, while insert errors
                // propagate as the table throws them.
                try
                {
                    foreach(SensorSettingsOrder sensorOrder in sensorsSettingOrders)
                    {
                        await sensorSettingsOrderTable.DeleteAsync(sensorOrder);
                    }
                }catch
                {
                    throw new DatabaseWriteException();
                }
            
                foreach(SensorSetting setting in write)
                {
                    await sensorSettingsOrderTable.InsertAsync(new SensorSettingsOrder(setting.SensorId, setting.SensorType, setting.Id, setting.UIOrder, setting.UIIsVisible));
                }

                // Pushes every pending operation, including these deletes and inserts.
                await SyncToAzureAsync();
        }

        public void InvalidateSensorOrdersCache()
        {
            // The next LoadSensorOrders rereads the sensor order table instead of using the cache.
            SensorsData.Instance.IsOrderLoaded = false;
        }

        /// <summary>
        /// Uses only the in-memory list; with visibleOnly, ReorderUtils filters it.
        /// </summary>
        public List<Sensor> GetSensorsCached(bool visibleOnly)
        {
            if(!visibleOnly)
            {
                return SensorsData.Instance.Sensors;
            }
            
            return ReorderUtils.GetOnlyVisible(SensorsData.Instance.Sensors);
        }

        public async Task<List<Sensor>> GetSensorsAsync(bool sync, bool visibleOnly)
        {
            // Same pattern as GetSensorSettingsAsync: the order is loaded from local rows if not
            // cached, and with sync a background pull starts whose runner reloads the cache and
            // broadcasts sensors_data_changed.
            if (sync)
            {
                await LoadSensorOrders(false);
                SyncFromAzureAsync(AzureDataType.SENSORS_ORDER, createAzureSensorsOrderSyncRunner(), false, false);
            }else
            {
                await LoadSensorOrders(false);
            }

            return GetSensorsCached(visibleOnly);
        }

        public async Task SaveSensorsOrderToAzure()
        {
            List<Sensor> write = SensorsData.Instance.Sensors;
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    await sensorOrderTable.PullAsync(shouldFullSync(AzureDataType.SENSORS_ORDER, false) ? null : SENSOR_ORDER_QUERY_ID, sensorOrderTable.CreateQuery());
                }
                catch
                {
                    // ignored
                }
            }
            
            //cleanup
            List<SensorOrder> sensorsSettingOrders = await sensorOrderTable.ToListAsync();
            try
            {
                foreach (SensorOrder sensorOrder in sensorsSettingOrders)
                {
                    await sensorOrderTable.DeleteAsync(sensorOrder);
                }
            }
            catch
            {
                throw new DatabaseWriteException();
            }

            foreach (Sensor sensor in write)
            {
                await sensorOrderTable.InsertAsync(new SensorOrder(sensor.Id, sensor.UIOrder, sensor.UIIsVisible));
            }

            await SyncToAzureAsync();
        }

        public async Task<List<Profile>> GetProfilesAsync(bool sync, int? filterSensorId, ProfileType? filterProfileType)
        {
            if (sync)
            {
                // After a first successful pull, later pulls run in the background and errors are
                // only recorded. Before that, the full pull is awaited and its errors, including
                // being offline, reach the caller, with the profiles_changes broadcast suppressed.
                if(Settings.IsDatabasePulled(AzureDataType.PROFILES))
                {
                    SyncFromAzureAsync(AzureDataType.PROFILES, createAzureProfilesSyncRunner(false), false, false);
                }else
                {
                    await SyncFromAzureAsync(AzureDataType.PROFILES, createAzureProfilesSyncRunner(true), true, true);
                }
            }

            // The filter is applied only when both a sensor id and a profile type are given; with
            // just one of them, all profiles are returned, ordered by name.
            if(filterSensorId != null && filterProfileType != null)
            {
                return await profileTable.Where(p => p.SensorId == filterSensorId && p.Type == filterProfileType).OrderBy(p => p.Name).ToListAsync();
            }else
            {
                return await profileTable.OrderBy(p => p.Name).ToListAsync();
            }
        }

        public async Task SaveNewProfileAsync(Profile profile)
        {
            // Clearing the id lets InsertAsync generate a new one, which the settings loop then
            // copies into each ProfileSetting.ProfileId.
            profile.Id = null;
            string name = profile.Name.ToLower();
            // Names are compared lower-cased against local profiles, so "Office" and "office"
            // count as the same name.
            List<Profile> profilesWithSameName = await profileTable.Where(p => p.Name.ToLower() == name).ToListAsync();
            if(profilesWithSameName.Count >= 1)
            {
                throw new ProfileDuplicateNameException();
            }

            try
            {
                await profileTable.InsertAsync(profile);
                foreach (ProfileSetting setting in profile.Settings)
                {
                    setting.ProfileId = profile.Id;
                    setting.Id = null;
                    await profileSettingsTable.InsertAsync(setting);
                }
                
                BroadcastManager.Instance.SendMessage("profiles_changes");
            }
            catch
            {
                //rollback changes
                if(profile.Id != null)
                {
                    await profileTable.DeleteAsync(profile);
                }
                foreach (ProfileSetting setting in profile.Settings)
                {
                    if(setting.Id != null)
                    {
                        await profileSettingsTable.DeleteAsync(setting);
                    }
                }

                throw new DatabaseWriteException();
            }

            await SyncToAzureAsync();
        }

        public async Task DeleteProfileAsync(Profile profile)
        {
            // The delete runs inside AzureOperationRunner, which passes isNewAuthToken (unused
            // here). Any failure, including in the push at the end of the lambda, is rethrown as
            // DatabaseWriteException.
            var operation = new AzureOperationRunner(async (bool isNewAuthToken) =>
            {
                await profileTable.DeleteAsync(profile);
                if (profile.Settings != null)
                {
                    foreach (ProfileSetting setting in profile.Settings)
                    {
                        if (setting.Id != null)
                        {
                            await profileSettingsTable.DeleteAsync(setting);
                        }
                    }
                }

                BroadcastManager.Instance.SendMessage("profiles_changes");
                await SyncToAzureAsync();
            });

            try
            {
                await operation.ExecuteAsync();
            }catch
            {
                throw new DatabaseWriteException();
            }
        }

        public async Task LoadFullProfileAsync(Profile profile)
        {
            // A null or empty Settings list makes the null-conditional test false, so settings are
            // then read from the local table by ProfileId.
            if(profile.Settings?.Count > 0)
            {
                return;
            }

            var settings = await profileSettingsTable.Where(s => s.ProfileId == profile.Id).ToListAsync();
            profile.Settings = settings;
        }

        private async Task SyncToAzureAsync()
        {
            // When offline, the flag records a push still owed, which CheckSync retries on
            // reconnect.
            if (!CrossConnectivity.Current.IsConnected)
            {
                Settings.AzurePushFailed = true;
                return;
            }

            var operation = new AzureOperationRunner(async (bool isNewAuthToken) =>
            {
                // PushAsync sends the pending operations of all sync tables, not only the table
                // that changed.
                await client.SyncContext.PushAsync();
            });

            try
            {
                await operation.ExecuteAsync();
                Settings.AzurePushFailed = false;
            }
            catch
            {
                Settings.AzurePushFailed = true;
            }
        }

        private async Task SyncFromAzureAsync(AzureDataType type, AzureOperationRunner runner, 
            bool throwException, bool silentSync)
        {
            
            if (!CrossConnectivity.Current.IsConnected)
            {
                Settings.SetAzurePullFailed(type, true);
                if (throwException)
                {
                    throw new Exception("network is not connected");
                }
               return;
            }

             // A successful pull marks the type as pulled and not purged, so shouldFullSync picks
             // an incremental pull next time. Any failure sets only the pull-failed flag, and the
             // exception is rethrown only when throwException is true.
             try
             {
                await runner.ExecuteAsync();
                Settings.SetDatabasePulled(type, true);
                Settings.SetDatabasePurged(type, false);
                Settings.SetAzurePullFailed(type, false);
             }
             catch (Exception e)
             {
                Settings.SetAzurePullFailed(type, true);
                if (throwException)
                {
                    throw e;
                }
             }
        }

        public User User
        {
            get{ return user; }
            // Setting null removes the user from settings and clears client.CurrentUser. A user is
            // saved to settings and becomes a MobileServiceUser carrying its token, which the
            // backend client sends with its requests.
            private set
            {
                user = value;
                if(user == null)
                {
                    client.CurrentUser = null;
                    User.RemoveUserFromSettings(Settings);
                }else
                {
                    user.SaveToSetting(Settings);
                    client.CurrentUser = new MobileServiceUser(user.Id);
                    client.CurrentUser.MobileServiceAuthenticationToken = user.Token;
                }
            }
        }

        public async Task<bool> IsLoggedInAsync()
        {
            try
            {
                // A null policy makes InvokeAcquireToken use AcquireTokenSilent with the cached
                // account, so no UI is shown here.
                AuthenticationResult result = await InvokeAcquireToken(new string[] { "https://tenant.example/vlp/user_impersonation" }, null);
                User = new User(result);

                try
                {
                    JObject payload = new JObject();
                    payload["access_token"] = result.AccessToken;
                    // The MSAL access token is exchanged for a backend session; any error is
                    // wrapped and then caught by the outer handler.
                    await client.LoginAsync(MobileServiceAuthenticationProvider.WindowsAzureActiveDirectory, payload).ConfigureAwait(false);
                }
                catch (MobileServiceInvalidOperationException ex)
                {
                    throw new MobileAuthenticationException(ex.HResult.ToString(), ex.Message, ex);
                }
                catch (Exception ex)
                {
                    throw new MobileAuthenticationException(ex.HResult.ToString(), ex.Message, ex);
                }

                return true;
            }
            catch (Exception)
            {
                // Any failure counts as not logged in, and a stored user is logged out so settings
                // and local data do not outlive the session.
                if (User != null)
                {
                    await LogOut();
                }
                return false;
            }
        }

        public async Task LogOut()
        {
            // Cleared first, so later programmatic logins are refused until a user starts one.
            allowProgramaticallyTriggeredLogin = false;
            IEnumerable<IAccount> accounts = await ApplicationState.Instance.AuthenticationClient.GetAccountsAsync();
            // Accounts are removed one at a time, and the list is re-read after each removal until
            // none remain.
            while(accounts.Any())
            {
                await ApplicationState.Instance.AuthenticationClient.RemoveAsync(accounts.First());
                accounts = await ApplicationState.Instance.AuthenticationClient.GetAccountsAsync();
            }
            User = null;
            ClearUserDatabase();
        }

        public bool IsDiagnosticsModeEnabled
        {
            get
            {
                // True only when a user is present and BLEDiagnostics is exactly true.
                return User?.Permissions.BLEDiagnostics == true;
            }
        }

        public void ClearUserDatabase()
        {
            // Marking each type purged and not pulled makes the next pull of every type a full
            // pull.
            Settings.SetDatabasePurged(AzureDataType.PROFILES, true);
            Settings.SetDatabasePurged(AzureDataType.SENSORS_ORDER, true);
            Settings.SetDatabasePurged(AzureDataType.SENSORS_SETTINGS_ORDER, true);
            Settings.SetDatabasePurged(AzureDataType.BLE_DEVICE_NAME, true);
            Settings.SetDatabasePulled(AzureDataType.PROFILES, false);
            Settings.SetDatabasePulled(AzureDataType.SENSORS_ORDER, false);
            Settings.SetDatabasePulled(AzureDataType.SENSORS_SETTINGS_ORDER, false);
            Settings.SetDatabasePulled(AzureDataType.BLE_DEVICE_NAME, false);

            // With force set to true, PurgeAsync also drops pending local operations, so unsent
            // edits of the old user are discarded.
            profileTable.PurgeAsync(null, null, true, System.Threading.CancellationToken.None);
            profileSettingsTable.PurgeAsync(null, null, true, System.Threading.CancellationToken.None);
            sensorOrderTable.PurgeAsync(null, null, true, System.Threading.CancellationToken.None);
            sensorSettingsOrderTable.PurgeAsync(null, null, true, System.Threading.CancellationToken.None);
            bleDeviceNameTable.PurgeAsync(null, null, true, System.Threading.CancellationToken.None);

            // Both in-memory caches are cleared so no sensor order of the previous user is shown.
            InvalidateSensorOrdersCache();
            SensorSettingsData.Instance.ClearAllData();
        }

        public async Task<AuthResult> EditProfileAsync()
        {
            // force true skips the silent check, so the B2C profile-edit policy UI is always
            // shown.
            return await startAuthenticateAsync("B2C_1_Profile", true, true);
        }

        public async Task<AuthResult> ChangePasswordAsync(bool enableBackNavigation)
        {
            return await startAuthenticateAsync("B2C_1_PwdReset", true, enableBackNavigation);
        }

        public async Task<AuthResult> AuthenticateLoginAsync(bool triggeredByUser)
        {
            return await AuthenticateAsync("B2C_1A_NCONFIGRP", triggeredByUser);
        }

        public async Task<AuthResult> AuthenticateSignUpAsync()
        {
            return await AuthenticateAsync("B2C_1_SignUp", true);
        }

        /// <summary>
        /// Serialises sign-in flows. A background thread waits until the event is set and then
        /// resets it, and finally sets it again. A programmatic call is refused while
        /// allowProgramaticallyTriggeredLogin is false.
        /// </summary>
        private async Task<AuthResult> AuthenticateAsync(string policy, bool triggeredByUser)
        {
            if (triggeredByUser)
            {
                allowProgramaticallyTriggeredLogin = true;
            }
            try
            {
                await Task.Run(() =>
                {
                    authenticationResetEventSlim.Wait();
                    authenticationResetEventSlim.Reset();
                });
                if (!triggeredByUser && !allowProgramaticallyTriggeredLogin)
                {
                    return new AuthResult(new Exception("auto login triggered programatically is not possible in current state"));
                }
                bool forgotPassword = false;
                AuthResult ret;
                // If the login fails with the forgot-password code, the next pass runs the
                // password-reset policy. If that also fails, the flag returns to false and the
                // loop tries the original policy again. Success checks user details and returns,
                // and any other failure leaves the loop.
                do
                {
                    AuthResult result;
                    if (forgotPassword)
                    {
                        result = await ChangePasswordAsync(false);
                    }
                    else
                    {
                        result = await startAuthenticateAsync(policy, false, false);
                    }
                    ret = result;
                    if (ret.Success)
                    {
                        CheckUserDetailsAsync();
                        return ret;
                    }
                    else if (forgotPassword)
                    {
                        forgotPassword = false;
                    }
                    else if (ret.Exception?.Message?.Contains("AADB2C90118") == true)
                    {
                        // The user has forgotten their password
                        forgotPassword = true;
                    }
                    else
                    {
                        break;
                    }
                } while (true);

                if (!triggeredByUser)
                {
                    // A failed programmatic login blocks later programmatic attempts until the
                    // user triggers one.
                    allowProgramaticallyTriggeredLogin = false;
                }
                return ret;
            }
            finally
            {
                authenticationResetEventSlim.Set();
            }
        }

        private async Task<AuthenticationResult> InvokeAcquireToken(string[] scopes, string policy)
        {
            AuthenticationResult authResult = null;
            var accounts = await ApplicationState.Instance.AuthenticationClient.GetAccountsAsync();
            // The default prompt is account selection; the consent case below switches it to
            // Consent.
            Prompt prompt = Prompt.SelectAccount;
            try
            {
                var account = accounts.FirstOrDefault();
                if (policy == null)
                {
                    authResult = await ApplicationState.Instance.AuthenticationClient.AcquireTokenSilent(scopes, account).ExecuteAsync();
                }
                else
                {
                    // An interactive sign-in against the given B2C policy, attached to the
                    // platform view controller.
                    authResult = await ApplicationState.Instance.AuthenticationClient.AcquireTokenInteractive(scopes)
                        .WithPrompt(prompt)
                        .WithParentActivityOrWindow(ApplicationState.Instance.ViewController)
                        .WithB2CAuthority("https://login.example/tfp/tenant.example//" + policy)
                        .ExecuteAsync();
                }
            }
            catch (MsalUiRequiredException msalUiEx) when (msalUiEx.ErrorCode == "invalid_grant" || msalUiEx.ErrorCode == "user_null")
            {
                // this tries to handle: AADSTS65001: The user or administrator has not consented to use the application with ID(Consent needed)
                switch (msalUiEx.Classification)
                {
                    // Consent errors retry with the Consent prompt, and the listed classifications
                    // retry with SelectAccount. Any other classification returns the result, which
                    // is still null.
                    case UiRequiredExceptionClassification.ConsentRequired:
                        prompt = Prompt.Consent;
                        break;
                    case UiRequiredExceptionClassification.MessageOnly:
                    case UiRequiredExceptionClassification.BasicAction:
                    case UiRequiredExceptionClassification.AdditionalAction:
                    case UiRequiredExceptionClassification.AcquireTokenSilentFailed:
                        break;
                    default:
                        return authResult;
                }

                try
                {
                    authResult = await ApplicationState.Instance.AuthenticationClient.AcquireTokenInteractive(scopes)
                        .WithPrompt(prompt)
                        .WithParentActivityOrWindow(ApplicationState.Instance.ViewController)
                        .WithB2CAuthority("https://login.example/tfp/tenant.example//" + policy)
                        .ExecuteAsync();
                }
                catch (MsalException canceledEx) when (canceledEx.ErrorCode == "authentication_canceled")
                {
                }
                catch (MsalException msalEx)
                {
                    if (msalEx.Message.Contains("AADB2C90118"))
                    {
                        // Password Reset
                        try
                        {
                            // A separate client built for the password-reset policy runs the
                            // reset. Its result is not used, so this path also returns a null
                            // authResult.
                            await PublicClientApplicationBuilder.Create("00000000-0000-0000-0000-000000000000")
                                 .WithRedirectUri("msal00000000-0000-0000-0000-000000000000://auth")
                                 .WithB2CAuthority("https://login.example/tfp/tenant.example//B2C_1_PwdReset")
                                 .Build()
                                 .AcquireTokenInteractive(new string[] { "https://tenant.example/vlp/user_impersonation" })
                                 .WithParentActivityOrWindow(ApplicationState.Instance.ViewController)
                                 .ExecuteAsync()
                                 .ConfigureAwait(false);
                        }
                        catch (MsalException resetCanceledEx) when (resetCanceledEx.ErrorCode == "authentication_canceled")
                        {
                        }
                        catch (MsalException)
                        {
                            // A failed reset is rethrown as a login failure unless the original
                            // message contains the AADB2C90091 code.
                            if (!msalEx.Message.Contains("AADB2C90091"))
                            {
                                throw new LoginFailureException(msalEx.HResult.ToString(), msalEx.Message, msalEx );
                            }
                        }
                    }
                }
                catch (Exception ex2)
                {
                    throw new LoginFailureException(ex2.HResult.ToString(), ex2.Message, ex2);
                }
            }
            catch (MsalUiRequiredException ex5)
            {
                // Other UI-required errors and any other exception log the user out and are
                // rethrown as LoginFailureException.
                await LogOut();
                throw new LoginFailureException(ex5.HResult.ToString(), ex5.Message, ex5);
            }
            catch (Exception ex6)
            {
                await LogOut();
                throw new LoginFailureException(ex6.HResult.ToString(), ex6.Message, ex6);
            }
            return authResult;
        }

        private async Task<AuthResult> startAuthenticateAsync(string policy, bool force, bool enableBackNavigation)
        {
            //already logged in - return user instance
            if(!force && await IsLoggedInAsync())
            {
                return new AuthResult( User);
            }

            DependencyService.Get<IAzureAuthenticate>().ClearWebViewCookies();

            // The DNS refresh timeout is saved because DisableDnsCache changes the handler, and
            // finally restores it whether sign-in succeeds or fails.
            int prevDnsRefreshTimeout = azureHttpHandler.DnsRefreshTimeout;
            try
            {
                User preAuthenticateUser = User;

                azureHttpHandler.DisableDnsCache();
                AuthenticationResult result = await InvokeAcquireToken(new string[] { "https://tenant.example/vlp/user_impersonation" }, policy); 
                User = new User(result);


                // A different user id than before sign-in purges the local database, so the new
                // user never sees the old rows.
                if(preAuthenticateUser != null && preAuthenticateUser.Id != User.Id)
                {
                    ClearUserDatabase();
                }

                // Background pulls for profiles, setting order and device names start without
                // being awaited; sensor order is not pulled here.
                SyncFromAzureAsync(AzureDataType.PROFILES, createAzureProfilesSyncRunner(false), false, false);
                SyncFromAzureAsync(AzureDataType.SENSORS_SETTINGS_ORDER, createAzureSensorSettingsOrderSyncRunner(), false, false);
                SyncFromAzureAsync(AzureDataType.BLE_DEVICE_NAME, createAzureBLEDeviceNameSyncRunner(), false, false);

                BroadcastManager.Instance.SendMessage("login_success");

                return new AuthResult(User);
            }
            catch (Exception ex2)
            {
                // Every failure is returned inside AuthResult and not thrown, which
                // AuthenticateAsync relies on for its retry loop.
                return new AuthResult(ex2);
            }
            finally
            {
                azureHttpHandler.DnsRefreshTimeout = prevDnsRefreshTimeout;
            }
        }

        public void MoveSensorSetting(int sensorId, int sensorType, int from, int to)
        {
            // These four methods only change the in-memory order; it is written to the tables only
            // by the Save methods.
            SensorSettingsData.Instance.MoveSetting(sensorId, sensorType, from, to);
        }

        public void SetSensorSettingVisibility(int sensorId, int sensorType, int pos, bool visible)
        {
            SensorSettingsData.Instance.SetVisibility(sensorId, sensorType, pos, visible);
        }

        public void MoveSensor(int from, int to)
        {
            SensorsData.Instance.MoveSensor(from, to);
        }

        public void SetSensorVisibility(int pos, bool visible)
        {
            SensorsData.Instance.SetVisibility(pos, visible);
        }

        public TimeDelay GetOccupancyTimeDelay(int id)
        {
            // Linear search by id; returns null when no entry matches.
            foreach (var item in SensorsData.Instance.OccupancyTimeDelays)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        public TimeDelay GetDimToOfTimeDelay(int id)
        {
            foreach(var item in SensorsData.Instance.DimToOffDelays)
            {
                if(item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        public OnMode GetOnMode(int id)
        {
            foreach (var item in SensorsData.Instance.OnModes)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        public Sensor GetSensorById(int id)
        {
            foreach (var item in SensorsData.Instance.Sensors)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        public string GetSensorPin(bool ble)
        {
            // The last PIN is kept separately for BLE and non-BLE sensors.
            if(!ble)
            {
                return Settings.LastVlpPinCode;
            }else
            {
                return Settings.LastBlePinCode;
            }
        }

        public void SetSensorPin(bool ble, string pin)
        {
            if (ble)
            {
                Settings.LastBlePinCode = pin;
            }
            else
            {
                Settings.LastVlpPinCode = pin;
            }
        }

        public async void CheckUserDetailsAsync()
        {
            Logger.D("check user details, in progress: " + userDetailsInProgress.ToString());
            if (userDetailsInProgress)
            {
                return;
            }
            try
            {
                // Details are fetched only when missing or expired, and the in-progress flag is
                // set only in that case. Errors are swallowed.
                if(User is User user)
                {
                    if(user.Details == null || user.Details.Expired)
                    {
                        userDetailsInProgress = true;
                        await UpdateUserDetailsAsync(true);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                userDetailsInProgress = false;
            }
        }
        public async Task UpdateUserDetailsAsync(bool forceUpdate)
        {
            // expired is null when there is no user or no details, so the fetch still runs; only
            // non-expired details with forceUpdate false skip it.
            bool? expired = User?.Details?.Expired;
            if (!forceUpdate && expired != null && expired == false)
            {
                return;
            }

            Logger.D("Updating user details");
            Models.UserDetails details = await SendAzureRequest<Models.UserDetails>("api/userinfo");

            var user = User;
            // The user is read again after the request, so details that arrive after a logout are
            // dropped and not saved.
            if (user != null)
            {
                details.SaveToSetting(Settings);
                user.Details = details;

                BroadcastManager.Instance.SendMessage("user_details_updated");
            }
        }

        private async Task<T> SendAzureRequest<T>(string endpoint)
        {
            // The request goes through the handler directly, not through the client, with the
            // ZUMO-API-VERSION header that the mobile backend requires.
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, "https://api.example/" + endpoint);
            request.Headers.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            request.Headers.Add("ZUMO-API-VERSION", "2.0.0");

            HttpResponseMessage response = await azureHttpHandler.SendAsync(request);
            if (response.IsSuccessStatusCode)
            {
                String result = await response.Content.ReadAsStringAsync();
                string respStr = result;
                // JSON is deserialised on a thread-pool task; a non-success status throws an
                // exception naming the code.
                return await Task.Factory.StartNew(() =>
                    {
                        return JsonConvert.DeserializeObject<T>(respStr);
                    }
                );
            }
            else
            {
                throw new Exception("request failed with status code: " + response.StatusCode.ToString());
            }
        }

        public async void CheckSync(bool forceSync)
        {
            // Runs only when online with a user whose token has not expired. The push runs first,
            // then each pull runs in turn if it failed earlier or forceSync is set.
            if (CrossConnectivity.Current.IsConnected && User != null && !User.TokenExpired)
            {
                if (Settings.AzurePushFailed || forceSync)
                {
                    await SyncToAzureAsync();
                }
                if (Settings.IsAzurePullFailed(AzureDataType.PROFILES) || forceSync)
                {
                    await SyncFromAzureAsync(AzureDataType.PROFILES, createAzureProfilesSyncRunner(false), false, false);
                }
                if (Settings.IsAzurePullFailed(AzureDataType.SENSORS_ORDER) || forceSync)
                {
                    await SyncFromAzureAsync(AzureDataType.SENSORS_ORDER, createAzureSensorsOrderSyncRunner(), false, false);
                }
                if (Settings.IsAzurePullFailed(AzureDataType.SENSORS_SETTINGS_ORDER) || forceSync)
                {
                    await SyncFromAzureAsync(AzureDataType.SENSORS_SETTINGS_ORDER, createAzureSensorSettingsOrderSyncRunner(), false, false);
                }
                if (Settings.IsAzurePullFailed(AzureDataType.BLE_DEVICE_NAME) || forceSync)
                {
                    await SyncFromAzureAsync(AzureDataType.BLE_DEVICE_NAME, createAzureBLEDeviceNameSyncRunner(), false, false);
                }
            }
        }

        private void networkConnectionChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if(e.IsConnected)
            {
                CheckSync(false);
            }
        }

        private async Task LoadSensorSettingOrders(int sensorId, int sensorType, bool force)
        {
            // Unless forced, a sensor id and type already in the cache are not read again.
            if(!force && SensorSettingsData.Instance.IsOrderLoaded(sensorId, sensorType))
            {
                return;
            }
            
            List<SensorSettingsOrder> orderEntries = await sensorSettingsOrderTable.Where(s=> s.SensorId == sensorId && s.SensorType == sensorType).ToListAsync();
            // Keyed by SettingId, so SensorSettingsData receives at most one order row per
            // setting.
            Dictionary<int, SensorSettingsOrder> orders = new Dictionary<int, SensorSettingsOrder>();
            foreach (SensorSettingsOrder entry in orderEntries)
            {
                insertOrderToDictionary(orders, entry, entry.SettingId);
            }
            SensorSettingsData.Instance.UpdateOrder(sensorId, sensorType, orders);
        }

        private async Task LoadSensorOrders(bool force)
        {
            if (!force && SensorsData.Instance.IsOrderLoaded)
            {
                return;
            }

            List<SensorOrder> orderEntries = await sensorOrderTable.ToListAsync();
            Dictionary<int, SensorOrder> orders = new Dictionary<int, SensorOrder>();
            foreach (SensorOrder entry in orderEntries)
            {
                insertOrderToDictionary(orders, entry, entry.SensorId);
            }
            SensorsData.Instance.UpdateOrder(orders);
        }

        private void insertOrderToDictionary<T>(Dictionary<int, T> orders, T entry, int id)
        {
            // A later row with the same id replaces the earlier one: rows (5, order 1) then (5,
            // order 3) leave only order 3.
            if (orders.ContainsKey(id))
            {
                orders.Remove(id);
            }
            orders.Add(id, entry);
        }

        private bool shouldFullSync(AzureDataType type, bool isNewAuthToken)
        {
            // For example, not purged, old token and pulled before gives false, so PullAsync gets
            // the query id and fetches only changes since the last pull.
            return (Settings.IsDatabasePurged(type) ||
                isNewAuthToken ||
                !Settings.IsDatabasePulled(type));
        }

        private AzureOperationRunner createAzureProfilesSyncRunner(bool silentSync)
        {
            return new AzureOperationRunner(async (bool isNewAuthToken) =>
            {
                bool fullSync = shouldFullSync(AzureDataType.PROFILES, isNewAuthToken);
                // Profiles are pulled before their settings, each table under its own incremental
                // key; silentSync suppresses only the broadcast.
                await profileTable.PullAsync(fullSync ? null : "allProfiles", profileTable.CreateQuery());
                await profileSettingsTable.PullAsync(fullSync ? null : "allProfileSettings", profileSettingsTable.CreateQuery());

                if (!silentSync)
                {
                    BroadcastManager.Instance.SendMessage("profiles_changes");
                }
            });
        }

        private AzureOperationRunner createAzureSensorsOrderSyncRunner()
        {
            return new AzureOperationRunner(async (bool isNewAuthToken) =>
            {
                bool fullSync = shouldFullSync(AzureDataType.SENSORS_ORDER, isNewAuthToken);
                await sensorOrderTable.PullAsync(fullSync ? null : SENSOR_ORDER_QUERY_ID, sensorOrderTable.CreateQuery());
                // After the pull, the cache is force-reloaded from the table so listeners of
                // sensors_data_changed read fresh order.
                await LoadSensorOrders(true);
                BroadcastManager.Instance.SendMessage("sensors_data_changed");
            });
        }

        private AzureOperationRunner createAzureSensorSettingsOrderSyncRunner()
        {
            return new AzureOperationRunner(async (bool isNewAuthToken) =>
            {
                bool fullSync = shouldFullSync(AzureDataType.SENSORS_SETTINGS_ORDER, isNewAuthToken);

                await sensorSettingsOrderTable.PullAsync(fullSync ? null : SENSOR_SETTINGS_ORDER_QUERY_ID, sensorSettingsOrderTable.CreateQuery());
                // Clearing the whole setting-order cache makes each sensor reload lazily on its
                // next GetSensorSettingsAsync call.
                SensorSettingsData.Instance.ClearOrder();
                BroadcastManager.Instance.SendMessage("sensors_settings_order_changes");
            });
        }

        private AzureOperationRunner createAzureBLEDeviceNameSyncRunner()
        {
            return new AzureOperationRunner(async (bool isNewAuthToken) =>
            {
                bool fullSync = shouldFullSync(AzureDataType.BLE_DEVICE_NAME, isNewAuthToken);

                // Only pulls; no cache or broadcast follows, since GetBLEDeviceCustomName reads
                // the table directly.
                await bleDeviceNameTable.PullAsync(fullSync ? null : BLE_DEVICE_NAME_QUERY_ID, bleDeviceNameTable.CreateQuery());
            });
        }
    }
}
