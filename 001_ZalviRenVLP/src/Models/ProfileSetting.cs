/*
 * Holds one key/value entry of a profile, linked by ProfileId. The copy constructor copies all
 * four fields, Id included, and Profile's copy constructor relies on it.
 */
namespace ZalviRen.VLP.Models
{
	public class ProfileSetting
	{

		public string Id { get; set; }

		public string ProfileId { get; set; }

		public string Key { get; set; }

		public string Value { get; set; }

		public ProfileSetting()
		{
		}

		public ProfileSetting(string profileId, string key, string value)
		{
			ProfileId = profileId;
			Key = key;
			Value = value;
		}

		public ProfileSetting(ProfileSetting org)
		{
			Id = org.Id;
			ProfileId = org.ProfileId;
			Key = org.Key;
			Value = org.Value;
		}

	}
}
