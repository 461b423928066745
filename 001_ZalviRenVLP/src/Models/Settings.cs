/*
 * Stores app state in the Plugin.Settings key-value store: Azure sync flags, the signed-in user,
 * the last PIN codes and a BLE counter. Typed private helpers wrap the store, and each public
 * member reads or writes one key; per-type flags append the numeric AzureDataType to a key prefix.
 * Most string members read empty values back as null. Complex values are kept as text: UserDetails
 * as JSON and the token expiry in XmlConvert format.
 */
using System;
using System.Xml;

using Plugin.Settings;
using Plugin.Settings.Abstractions;

using ZalviRen.VLP.Azure;
using Newtonsoft.Json;

namespace ZalviRen.VLP.Models
{
    public class Settings
    {
        private ISettings settings;

        public Settings()
        {
            // CrossSettings.Current is the plugin's shared store, so every Settings instance reads
            // and writes the same values.
            settings = CrossSettings.Current;
        }

        /*
         * A set of auxiliary methods for easier work with the settings plugin
         */
        void setValue(string key, string value)
        {
            settings.AddOrUpdateValue(key, value);
        }
        void setValue(string key, bool value)
        {
            settings.AddOrUpdateValue(key, value);
        }
        void setValue(string key, int value)
        {
            settings.AddOrUpdateValue(key, value);
        }
        string getValue(string key, string defaultValue)
        {
            return settings.GetValueOrDefault(key, defaultValue);
        }
        bool getValue(string key, bool defaultValue)
        {
            return settings.GetValueOrDefault(key, defaultValue);
        }
        int getValue(string key, int defaultValue)
        {
            return settings.GetValueOrDefault(key, defaultValue);
        }
        string getStringNullIfEmpty(string key)
        {
            // Both a missing key and a stored empty string come back as null, so callers need only
            // a null check.
            string value = settings.GetValueOrDefault(key, null as string);
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            else
            {
                return value;
            }
        }
        /*
         * Specific data
         */

        // Azure
        // Pull
        public bool IsAzurePullFailed(AzureDataType type)
        {
            // Each data type has its own key; for an AzureDataType whose value is 2 the key is
            // AzurePullFailed_2. Unset keys read as false.
            return getValue("AzurePullFailed_" + (int)type, false);
        }
        public void SetAzurePullFailed(AzureDataType type, bool failed)
        {
            setValue("AzurePullFailed_" + (int)type, failed);
        }
        // Push
        public bool AzurePushFailed
        {
            get
            {
                return getValue("AzurePushFailed", false);
            }
            set
            {
                setValue("AzurePushFailed", value);
            }
        }


        // User
        public UserDetails UserDetails
        {
            get
            {
                string value = getStringNullIfEmpty("UserDetails");
                if (value != null)
                {
                    // Writing null stores the JSON text null, which deserializes back to null
                    // here, so clearing and reading stay consistent.
                    return JsonConvert.DeserializeObject<UserDetails>(value);
                }
                else
                {
                    return null;
                }
            }

            set
            {
                string json = JsonConvert.SerializeObject(value);
                setValue("UserDetails", json);
            }
        }
        public string UserDisplayName
        {
            get
            {
                return getStringNullIfEmpty("UserName");
            }
            set
            {
                setValue("UserName", value);
            }
        }
        public string UserId
        {
            get
            {
                return getStringNullIfEmpty("UserId");
            }
            set
            {
                setValue("UserId", value);
            }
        }
        public string UserToken
        {
            get
            {
                return getStringNullIfEmpty("UserToken");
            }
            set
            {
                setValue("UserToken", value);
            }
        }
        public DateTimeOffset? UserTokenExpire
        {
            get
            {
                string configValue = getStringNullIfEmpty("UserTokenExpire");
                if (!string.IsNullOrEmpty(configValue))
                {
                    // The stored text is the XmlConvert round-trip form written by the setter,
                    // keeping the offset; text in another format makes XmlConvert throw.
                    DateTimeOffset value = XmlConvert.ToDateTimeOffset(configValue);
                    return value;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // A null expiry stores null, which the getter reads as null rather than parsing.
                setValue("UserTokenExpire", value == null ? null : XmlConvert.ToString(value.Value));
            }
        }
        // Database
        public bool IsDatabasePurged(AzureDataType type)
        {
            return getValue("DatabaseIsPurged_" + (int)type, false);
        }
        public void SetDatabasePurged(AzureDataType type, bool purged)
        {
            setValue("DatabaseIsPurged_" + (int)type, purged);
        }

        public bool IsDatabasePulled(AzureDataType type)
        {
            // Pulled flags use their own key prefix, so a type can be marked purged and pulled
            // independently.
            return getValue("DatabaseIsPulled_" + (int)type, false);
        }
        public void SetDatabasePulled(AzureDataType type, bool purged)
        {
            setValue("DatabaseIsPulled_" + (int)type, purged);
        }


        // last used sensor pin codes
        public string LastVlpPinCode
        {
            get
            {
                return getStringNullIfEmpty("LastVlpPinCode");
            }
            set
            {
                setValue("LastVlpPinCode", value);
            }
        }
        public string LastBlePinCode
        {
            get
            {
                // Unlike LastVlpPinCode, a missing BLE PIN reads as an empty string rather than
                // null.
                return getValue("LastBlePinCode", "");
            }
            set
            {
                setValue("LastBlePinCode", value);
            }
        }

        // BLE security package counter
        public int BLESecurityPackageCounter
        {
            get
            {
                // Reads as 0 until a value has been written.
                return getValue("BLESecurityPackageCounter", 0);
            }
            set
            {
                setValue("BLESecurityPackageCounter", value);
            }
        }


    }
}
