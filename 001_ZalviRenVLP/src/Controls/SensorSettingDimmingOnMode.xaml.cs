/*
 * Builds the XAML-defined dimming-on-mode sensor setting control and hooks its reordering controls
 * to the given setting through the base class.
 */
using ZalviRen.VLP.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalviRen.VLP.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorSettingDimmingOnMode : BaseSensorSetting
    {
        public SensorSettingDimmingOnMode(SensorSetting item) : base(item)
        {
            InitializeComponent();
            // Must follow InitializeComponent, since the XAML-named reorderingControls field is
            // only assigned when the markup loads.
            setupReorderingControls(reorderingControls, item);
        }
    }
}
