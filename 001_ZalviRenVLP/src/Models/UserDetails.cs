using System;
using System.Linq;

namespace ZalviRen.VLP.Models
{
    public class UserDetails
    {
        
        /// <summary>
        /// List of actions with long list of actions value. The set of actions
        /// </summary>
        public UserAction[] Actions { get; set; }
        /// <summary>
        /// Default to empty strings so a missing value reads as empty rather than null.
        /// </summary>
        public string Surname { get; set; } = "";
        public string DisplayName { get; set; } = "";
        public string GivenName { get; set; } = "";
        public string Email { get; set; } = "";

        /// <summary>
        /// Private and without JSON attributes, so it is not written into the stored JSON.
        /// </summary>
        private DateTimeOffset? lastUpdate;
        public bool Expired
        {
            get
            {
                //Is not initialized so return expired:
                if (!lastUpdate.HasValue)
                {
                    // Details that have never been stamped count as expired, which forces a
                    // refresh.
                    return true;
                }

                DateTime utcNow = DateTime.UtcNow;
                // details are considered expired 5 minutes after the last update
                DateTime tokenUntc = (lastUpdate.Value.UtcDateTime).AddMinutes(5);

                return tokenUntc.CompareTo(utcNow) == -1; // if now is greater
            }
        }

        public UserDetails()
        {
            // remeber last update time
            this.lastUpdate = DateTimeOffset.Now;
        }

        /// <summary>
        /// Save user to Settings
        /// </summary>
        /// <param name="settings">config with settings to update</param>
        public void SaveToSetting(Settings settings)
        {
            settings.UserDetails = this;
        }

        /// <summary>
        /// Create and admin from settings storred in Setting object.
        /// Returns null if user can't be created.
        /// </summary>
        /// <param name="settings">config with saved user data</param>
        public static UserDetails CreateUserFromSettings(Settings settings)
        {
            UserDetails user = settings.UserDetails;
            if (user != null)
            {
                //Expire the user immediately since they are only a cache
                //so they are saved between sessions
                user.lastUpdate = null;
                return user;
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Remove user from Settings
        /// </summary>
        /// <param name="settings">config to clean user from </param>
        public static void RemoveUserFromSettings(Settings settings)
        {
            settings.UserDetails = null;
        }

    }


}
