/*
 * Holds the signed-in user's id, access token, expiry and display name, built from stored settings
 * or an MSAL authentication result. Assigning Details recomputes Permissions from the details'
 * actions. SaveToSetting, CreateUserFromSettings and RemoveUserFromSettings keep the user and its
 * details together in the Settings store.
 */
using System;

using Microsoft.Identity.Client;

using ZalviRen.VLP.Utils;

namespace ZalviRen.VLP.Models
{
    public class User
    {
        public string Id { get; }
        public string Token { get; }
        private DateTimeOffset? tokenExpireOn;

        private string displayName;
        

        // server details
        private UserDetails details;

        // permissions
        public UserPermissions Permissions { get; private set; } = new UserPermissions();

        public
        string DisplayName
        {
            get
            {
                // A non-empty display name from the server details takes precedence over the name
                // given at construction.
                var details = Details;
                if (details != null)
                {
                    if (string.IsNullOrEmpty(details.DisplayName) == false)
                    {
                        return details.DisplayName;
                    }
                }
                return displayName;
            }
        }

        public UserDetails Details
        {
            get
            {
                return details;
            }

            set
            {
                this.details = value;
                // Permissions are recomputed on every assignment; a null value leaves them as they
                // were.
                updateUserPermissions();
            }
        }


        public User(string id, string name, string token, DateTimeOffset? tokenExpireTime)
        {
            this.Id = id;
            displayName = name;
            Token = token;
            tokenExpireOn = tokenExpireTime;
        }

        public User(AuthenticationResult result)
        {     
            // The display name comes from the account's user name and the id from the result's
            // unique id.
            displayName = result.Account.Username;
            this.Id = result.UniqueId;
            Token = result.AccessToken;
            tokenExpireOn = result.ExpiresOn;
        }

        
        // user permission methods
        void updateUserPermissions()
        {
            var userInfo = Details;
            if (userInfo != null)
            {
                bool hasDiagnostics = false;
                bool hasSensorsDemo = false;

                // Only exact, case-sensitive matches of diagnostics/view and demo/view grant a
                // permission; details with no actions turn both permissions off.
                if (userInfo.Actions != null)
                {
                    // look for diagnostics
                    foreach (var action in userInfo.Actions)
                    {
                        if (action.Action == "diagnostics" && action.Access == "view")
                        {
                            hasDiagnostics = true;
                        }
                        else if (action.Action == "demo" && action.Access == "view")
                        {
                            hasSensorsDemo = true;
                        }
                    }
                }

                // These setters have effects beyond this object: a change to BLEDiagnostics
                // broadcasts a message and ShowAllSensors writes shared sensor data.
                Permissions.BLEDiagnostics = hasDiagnostics;
                Permissions.ShowAllSensors = hasSensorsDemo;
            }
            
        }

        public bool TokenExpired
        {
            get
            {
                // if we don't know expire time, treat the token as not expired
                // (we need this to works after we pull configuration from server)

                if (!tokenExpireOn.HasValue)
                {
                    return false;
                }

                DateTime utcNow = DateTime.UtcNow;

                DateTime tokenUntc = tokenExpireOn.Value.UtcDateTime;

                // An expiry exactly equal to now still counts as valid; only a strictly earlier
                // expiry makes the token expired.
                return tokenUntc.CompareTo(utcNow) == -1; // if now is greater
            }
        }

        /// <summary>
        /// Save user to Settings
        /// </summary>
        /// <param name="settings">config with settings to update</param>
        public void SaveToSetting(Settings settings)
        {
            settings.UserId = this.Id;
            settings.UserToken = this.Token;
            settings.UserTokenExpire = this.tokenExpireOn;
            settings.UserDisplayName = this.displayName;

            // Additional data
            UserDetails details = this.Details;
            // With no details the stored details are cleared, so a later load cannot bring back a
            // previous user's details.
            if (details != null)
            {
                details.SaveToSetting(settings);
            }
            else
            {
                UserDetails.RemoveUserFromSettings(settings);
            }
        }



        /// <summary>
        /// Create and admin from settings storred in Setting object.
        /// Returns null if user can't be created.
        /// </summary>
        /// <param name="settings">config with saved user data</param>
        public static User CreateUserFromSettings(Settings settings)
        {
            User user = new User(settings.UserId, settings.UserDisplayName, settings.UserToken, settings.UserTokenExpire);
            // Missing or empty id or token values read as null, so no user is restored. Otherwise
            // the stored details are attached, which also restores the permissions, and they come
            // back marked expired.
            if (user.Id == null || user.Token == null)
            {
                return null;
            }

            user.Details = UserDetails.CreateUserFromSettings(settings);
            return user;
        }

        /// <summary>
        /// Remove user from Settings
        /// </summary>
        /// <param name="settings">config to clean user from </param>
        public static void RemoveUserFromSettings(Settings settings)
        {
            // Clearing writes null for each key, which the Settings getters read back as null.
            settings.UserId = null;
            settings.UserToken = null;
            settings.UserTokenExpire = null;
            settings.UserDisplayName = null;

            // Additional data
            UserDetails.RemoveUserFromSettings(settings);
        }
    }

}
