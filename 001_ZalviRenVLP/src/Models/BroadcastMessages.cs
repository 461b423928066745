/*
 * String names for broadcast messages. The value, not the constant name, is the message text:
 * USER_PERMISSION_CHANGE_BLE_DIAGNOSTICS is "user_admin_changed".
 */
namespace ZalviRen.VLP.Models
{
	internal class BroadcastMessages
	{
		public const string PROFILES_CHANGES = "profiles_changes";
		public const string SENSORS_SETTINGS_ORDER_CHANGES = "sensors_settings_order_changes";
		public const string SENSORS_DATA_CHANGED = "sensors_data_changed";
		public const string LOGIN_SUCCESS = "login_success";
		public const string USER_DETAILS_UPDATED = "user_details_updated";
		public const string USER_PERMISSION_CHANGE_BLE_DIAGNOSTICS = "user_admin_changed";
	}
}
