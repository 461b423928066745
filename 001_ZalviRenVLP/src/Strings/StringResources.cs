/*
 * Supplies localized strings for the culture that ILocalize reports once, when the class is first
 * used. Get builds a ResourceManager over the Localization resources on each call and returns null
 * for an unknown key.
 */
using System.Reflection;
using System.Resources;
using System.Globalization;
using ZalviRen.VLP.Models;
using Xamarin.Forms;

namespace ZalviRen.VLP.Strings
{
	class StringResources
	{
		static CultureInfo ci;
		private const string ResourceId = "ZalviRen.VLP.Strings.Localization";

		static StringResources()
		{
			ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();

		}

		public static CultureInfo CultureInfo
		{
			get { return ci; }
		}

		public static string Get(string key)
		{
			ResourceManager resmgr = new ResourceManager(ResourceId, typeof(StringResources).GetTypeInfo().Assembly);

			return resmgr.GetString(key, ci);
		}

		public static string GetSensorActionBarTitle(Sensor sensor)
		{
			return string.Format(Localization.SensorActionBarTitleFormat, sensor.Description);
		}

	}
}
