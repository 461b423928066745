/*
 * Pairs a device's original name with a custom name given to it, plus an Id.
 */
namespace ZalviRen.VLP.Models
{
	public class BLEDeviceName
	{
		public string Id { get; set; }
		public string OriginalName { get; set; }
		public string CustomName { get; set; }

		public BLEDeviceName()
		{
		}

		public BLEDeviceName(string originalName, string customName)
		{
			OriginalName = originalName;
			CustomName = customName;
		}

	}
}
