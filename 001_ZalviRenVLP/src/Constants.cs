/*
 * Holds the app's fixed settings in one place: Azure AD B2C sign-in values, API endpoint paths,
 * policy names, error and message codes, web links, sensor PIN lengths, a UI opacity and Bluetooth
 * timing limits. Every value is a compile-time constant except the scope array, and nothing here
 * keeps changing state.
 */
namespace ZalviRen.VLP
{
    /// <summary>
    /// Because these are const, their values are copied into each assembly that uses them when it
    /// compiles, so a change here only takes effect in code rebuilt against it.
    /// </summary>
    public static class Constants
    {
        public const int API_VERSION = 3;

        // toggle debug for vlp
        public const bool DEBUG = false;

        //-------------------------------
        // AZURE 
        //-------------------------------

        // AZURE AUTHORITY
        public const string AZURE_AUTHORITY = "https://exampletenant.b2clogin.example/tfp/exampletenant.onmicrosoft.example/";

        // AZURE MOBILE CLIENT APP URL
        public const string AZURE_MOBILE_CLIENT_APP_URL = "https://vlp.service.example/";

        // AZURE CLIENT ID
        public const string AZURE_CLIENT_ID = "00000000-0000-0000-0000-000000000000";

        // AZURE SCOPES
        public static readonly string[] AZURE_SCOPES = { AZURE_CLIENT_ID };

        // AZURE USER PERMISSIONS
        public const string AZURE_USER_IMPERSONATION = "https://exampletenant.onmicrosoft.example/vlp/user_impersonation";

        // AZURE MOBILE CLIENT DB FILE
        public const string AZURE_MOBILE_CLIENT_DB_FILE = "vlp.db";

        // AZURE USER INFO ENDPOINT
        public const string AZURE_USER_INFO_ENDPOINT = "api/userinfo";

        // AZURE VERSION ENDPOINT
        public const string AZURE_VERSION_ENDPOINT = "api/version";

        // AZURE POLICY NAMES
        public const string AZURE_POLICY_PASSWORD_RESET = "B2C_1_PwdReset";
        public const string AZURE_POLICY_EDIT_PROFILE = "B2C_1_Profile";
        public const string AZURE_POLICY_SIGN_UP = "B2C_1_SignUp";
        /// <summary>
        /// Unlike the three policy names above, the sign-in name uses the B2C_1A_ prefix, so it
        /// follows a different naming pattern.
        /// </summary>
        public const string AZURE_POLICY_SIGNIN = "B2C_1A_NCONFIGRP";

        // AZURE ERROR CODES
        public const string AZURE_ERROR_CODE_AUTH_CANCELLED = "authentication_canceled";

        // AZURE MESSAGE CODES
        public const string AZURE_MESSAGE_FORGOT_PASSWORD = "AADB2C90118";
        public const string AZURE_MESSAGE_SIGNUP_CANCELLED = "AADB2C90091";

        // Web Links
        public const string WEB_URL_PRIVACY_POLICY = "https://www.company.example/privacy-policy";
        public const string WEB_URL_TERMS = "https://www.company.example/site-terms";
        // Support phone number (placeholder)
        public const string SUPPORT_PHONE_NUMBER = "+15550100";

        public const string DEFAULT_SENSOR_PIN = "";
        /// <summary>
        /// The two sensor kinds take different PIN lengths, 3 for VLP and 6 for BLE.
        /// </summary>
        public const int VLP_SENSOR_PIN_CODE_LENGTH = 3;
        public const int BLE_SENSOR_PIN_CODE_LENGTH = 6;

        // UI
        public const double UI_DISABLED_OPACITY = 0.5;

        // Bluetooth Constants
        public const int BLUETOOTH_CONNECT_TIMEOUT = 5000;
        /// <summary>
        /// If each of the 3 attempts ran the full 5000 connect timeout, they would total 15000, the
        /// same as the characteristic and notification timeouts below.
        /// </summary>
        public const int BLUETOOTH_MAX_CONNECT_ATTEMPTS = 3;
        public const int BLUETOOTH_SERVICE_DISCOVERY_TIMEOUT = 6000;
        public const int BLUETOOTH_CHARACTERISTIC_TIMEOUT = 15000;
        public const int BLUETOOTH_RECEIVE_NOTIFICATION_TIMEOUT = 15000;
    }
}
