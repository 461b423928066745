/*
 * Builds a control for one sensor setting: passes the item to the base, loads the XAML layout,
 * then sets up reordering controls.
 */
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Converters;
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    public partial class SensorSettingDimmingDimToOfTimeDelay : BaseSensorSetting
    {
        public SensorSettingDimmingDimToOfTimeDelay(SensorSetting item) : base(item)
        {
            InitializeComponent();
            setupReorderingControls(reorderingControls, item);
        }
    }
}
