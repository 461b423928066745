/*
 * Models a named profile for a sensor whose configurable values live in a list of string key/value
 * settings rather than in fields. Each typed property reads or writes its setting through
 * getSetting and setSetting. Numbers are converted with the invariant culture, and ids are turned
 * into objects via DataManager.DefaultManager or TestMode.AllValues. Setting a property to null
 * removes its entry, and a missing entry reads as null. Only the plain properties go into the JSON
 * form, since the settings list and every derived property carry JsonIgnore.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace ZalviRen.VLP.Models
{
	public class Profile
	{

		private const string KEY_PIN = "pin";
		private const string KEY_OC_TIME_DELAY_ID = "oc_timedelay_id";
		private const string KEY_DIM_RANGE_LOW_VALUE = "dim_range_low_value";
		private const string KEY_DIM_RANGE_HIGH_VALUE = "dim_range_high_value";
		private const string KEY_DIM_TO_OF_DELAY_ID = "dim_to_of_delay_id";
		private const string KEY_ON_MODE_ID = "on_mode_id";
		private const string KEY_TEST_MODE_ID = "test_mode_id";
		private const string KEY_PHOTOCELL_MODE = "photocell_mode";
		private const string KEY_PHOTOCELL_MODE_VALUE = "photocell_mode_value";
		private const string KEY_PHOTOCELL_MODE_CALIBRATION_MODE_VALUE = "photocell_mode_calibration_mode_value";
		private const string KEY_PHOTOCELL_MODE_FC_VALUE = "photocell_mode_fc_value";
		private const string KEY_PHOTOCELL_MODE_FC_VALUE_DARKNESS = "photocell_mode_fc_value_darkness";

		[JsonIgnore]
		private Sensor sensor;

		public string Id { get; set; }

		public string Name { get; set; }

		public ProfileType Type { get; set; }

		public int SensorId { get; set; }

		public Profile()
		{
			Settings = new List<ProfileSetting>();
		}

		/// <summary>
		/// Seeds the settings from the sensor's defaults, so sensor must not be null. Id is still
		/// unset here, so every setting added carries a null ProfileId.
		/// </summary>
		public Profile(Sensor sensor) : this()
		{
			OccupancyTimeDelay = sensor.DefaultOccupancyTimeDelay;
			TrimHigh = sensor.DefaultDimmingRangeHigh;
			TrimLow = sensor.DefaultDimmingRangeLow;
			DimToOfDelay = sensor.DefaultDimToOfDelay;
			OnMode = sensor.DefaultOnMode;
			PhotoCellMode = sensor.DefaultPhotoCellMode;
			CalibrationFc = sensor.DefaultPhotoCellSetPoint1;
			CalibrationFcDarkness = sensor.DefaultPhotoCellSetPoint2;
			CalibrationMode = CalibrationMode.Manual;
			SensorId = sensor.Id;
			this.sensor = sensor;
		}

		/// <summary>
		/// Copies the profile with its own new ProfileSetting objects, so editing a setting of the
		/// copy leaves the source untouched. Setting Ids and ProfileIds are kept.
		/// </summary>
		public Profile(Profile profile) : this()
		{
			Id = profile.Id;
			Name = profile.Name;
			Type = profile.Type;
			Pin = profile.Pin;
			SensorId = profile.SensorId;
			List<ProfileSetting> settings = profile.Settings;
			if (settings != null)
			{
				List<ProfileSetting> set = new List<ProfileSetting>(settings.Count);
				foreach (ProfileSetting ps in settings)
				{
					set.Add(new ProfileSetting(ps));
				}
				// This replaces the list built while assigning Pin above with copies of all source
				// settings.
				Settings = set;
			}
		}

		[JsonIgnore]
		public List<ProfileSetting> Settings { get; set; }

		/// <summary>
		/// The sensor is fetched by SensorId on first access and cached. A null lookup result is
		/// retried on the next access.
		/// </summary>
		[JsonIgnore]
		public Sensor Sensor
		{
			get
			{
				if (sensor == null)
				{
					sensor = DataManager.DefaultManager.GetSensorById(SensorId);
				}
				return sensor;
			}
			set
			{
				// value must not be null, as its Id is read to keep SensorId in step.
				sensor = value;
				SensorId = value.Id;
			}
		}

		[JsonIgnore]
		public string Pin
		{
			get { return getSetting(KEY_PIN); }
			set { setSetting(KEY_PIN, value); }
		}

		[JsonIgnore]
		public TimeDelay OccupancyTimeDelay
		{
			get
			{
				string v = getSetting(KEY_OC_TIME_DELAY_ID);
				// The stored string is the delay's Id, resolved through DataManager again on every
				// read.
				return v == null ? null : DataManager.DefaultManager.GetOccupancyTimeDelay(Convert.ToInt32(v));
			}
			set
			{
				setSetting(KEY_OC_TIME_DELAY_ID, value == null ? null : Convert.ToString(value.Id));
			}
		}

		[JsonIgnore]
		public double? TrimHigh
		{
			get
			{
				string v = getSetting(KEY_DIM_RANGE_HIGH_VALUE);
				// Invariant culture keeps the stored text independent of locale: 0.5 is stored as
				// "0.5" even where the decimal separator is a comma.
				return v == null ? (double?)null : Convert.ToDouble(v, CultureInfo.InvariantCulture);
			}
			set
			{
				setSetting(KEY_DIM_RANGE_HIGH_VALUE, value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture));
			}
		}

		[JsonIgnore]
		public double? TrimLow
		{
			get
			{
				string v = getSetting(KEY_DIM_RANGE_LOW_VALUE);
				return v == null ? (double?)null : Convert.ToDouble(v, CultureInfo.InvariantCulture);
			}
			set
			{
				setSetting(KEY_DIM_RANGE_LOW_VALUE, value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture));
			}
		}

		[JsonIgnore]
		public TimeDelay DimToOfDelay
		{
			get
			{
				string v = getSetting(KEY_DIM_TO_OF_DELAY_ID);
				return v == null ? null : DataManager.DefaultManager.GetDimToOfTimeDelay(Convert.ToInt32(v));
			}
			set
			{
				setSetting(KEY_DIM_TO_OF_DELAY_ID, value == null ? null : Convert.ToString(value.Id));
			}
		}

		[JsonIgnore]
		public OnMode OnMode
		{
			get
			{
				string v = getSetting(KEY_ON_MODE_ID);
				return v == null ? null : DataManager.DefaultManager.GetOnMode(Convert.ToInt32(v));
			}
			set
			{
				setSetting(KEY_ON_MODE_ID, value == null ? null : Convert.ToString(value.Id));
			}
		}

		[JsonIgnore]
		public TestMode TestMode
		{
			get
			{
				string v = getSetting(KEY_TEST_MODE_ID);
				if (v != null)
				{
					int a = Convert.ToInt32(v);
					// An id not found in AllValues reads as null.
					foreach (TestMode tm in TestMode.AllValues)
					{
						if (tm.Id == a)
						{
							return tm;
						}
					}
					return null;
				}
				return null;
			}
			set
			{
				setSetting(KEY_TEST_MODE_ID, value == null ? null : Convert.ToString(value.Id));
			}
		}

		[JsonIgnore]
		public PhotoCellMode? PhotoCellMode
		{
			get
			{
				string v = getSetting(KEY_PHOTOCELL_MODE_VALUE);
				// The enum is stored as its integer text, which Enum.Parse accepts, so a member
				// with value 1 is stored as "1".
				return v == null ? (PhotoCellMode?)null : (PhotoCellMode)Enum.Parse(typeof(PhotoCellMode), v);
			}
			set
			{
				setSetting(KEY_PHOTOCELL_MODE_VALUE, value == null ? null : Convert.ToString((int)(value.Value)));
			}
		}

		[JsonIgnore]
		public CalibrationMode CalibrationMode
		{
			get
			{
				// A missing entry reads as Manual. The setter always writes an entry, so this
				// setting is never removed.
				string v = getSetting(KEY_PHOTOCELL_MODE);
				return v == null ? CalibrationMode.Manual : (CalibrationMode)Enum.Parse(typeof(CalibrationMode), v);
			}
			set
			{
				setSetting(KEY_PHOTOCELL_MODE, Convert.ToString((int)(value)));
			}
		}

		[JsonIgnore]
		public double? CalibrationFc
		{
			get
			{
				string v = getSetting(KEY_PHOTOCELL_MODE_CALIBRATION_MODE_VALUE);
				return v == null ? (double?)null : Convert.ToDouble(v, CultureInfo.InvariantCulture);
			}
			set
			{
				setSetting(KEY_PHOTOCELL_MODE_CALIBRATION_MODE_VALUE, value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture));
			}
		}

		[JsonIgnore]
		public double? CalibrationFcDarkness
		{
			get
			{
				string v = getSetting(KEY_PHOTOCELL_MODE_FC_VALUE_DARKNESS);
				return v == null ? (double?)null : Convert.ToDouble(v, CultureInfo.InvariantCulture);
			}
			set
			{
				setSetting(KEY_PHOTOCELL_MODE_FC_VALUE_DARKNESS, value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture));
			}
		}

		[JsonIgnore]
		public string Icon
		{
			get
			{
				// Any type other than the three listed gives an empty file name.
				switch (Type)
				{
					case ProfileType.BLE:
						return "ic_bluetooth_list_2.png";
					case ProfileType.VLP:
					case ProfileType.VLP_PHOTOCELL_ONLY:
						return "ic_bold_list_2.png";
					default:
						return "";
				}
			}
		}

		private void removeSetting(string key)
		{
			List<ProfileSetting> settings = Settings;
			// Only the first entry with the key is removed; getSetting and setSetting also act on
			// the first match.
			for (int i = 0; i < settings.Count; i++)
			{
				if (settings[i].Key == key)
				{
					settings.RemoveAt(i);
					return;
				}
			}
		}

		private void setSetting(string key, string value)
		{
			if (value == null)
			{
				removeSetting(key);
			}
			else
			{
				List<ProfileSetting> settings = Settings;
				foreach (ProfileSetting setting in settings)
				{
					if (setting.Key == key)
					{
						setting.Value = value;
						return;
					}
				}
				// A new entry takes the profile's current Id as its ProfileId.
				settings.Add(new ProfileSetting(Id, key, value));
			}
		}

		private string getSetting(string key)
		{
			foreach (ProfileSetting setting in Settings)
			{
				if (setting.Key == key)
				{
					return setting.Value;
				}
			}
			return null;
		}

	}
}
