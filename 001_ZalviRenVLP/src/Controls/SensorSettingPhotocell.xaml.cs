/*
 * Builds the photocell setting view from its XAML, then connects its reordering controls to the
 * given setting.
 */
using ZalviRen.VLP.Models;
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    public partial class SensorSettingPhotocell : BaseSensorSetting
    {
        public SensorSettingPhotocell(SensorSetting item) : base(item)
        {
            InitializeComponent();

            // Must come after InitializeComponent, which creates the XAML-named
            // reorderingControls.
            setupReorderingControls(reorderingControls, item);
        }
    }
}
