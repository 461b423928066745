/*
 * Builds the occupancy sensor setting view from its XAML layout and hooks up reordering for the
 * setting.
 */
using Xamarin.Forms;

using ZalviRen.VLP.Models;

namespace ZalviRen.VLP.Controls
{
	public partial class SensorSettingOccupancy : BaseSensorSetting
    {
		public SensorSettingOccupancy (SensorSetting item) : base(item)
        {
			InitializeComponent ();

            // Must follow InitializeComponent, which assigns the XAML-named reorderingControls
            // element.
            setupReorderingControls(reorderingControls, item);
        }
	}
}
