/*
 * Builds the XAML-compiled testing view for one sensor setting, handing the setting to the base
 * class and setting up reordering controls for it.
 */
using ZalviRen.VLP.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalviRen.VLP.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorSettingTesting : BaseSensorSetting
    {
        public SensorSettingTesting(SensorSetting item) : base(item)
        {
            InitializeComponent();
            setupReorderingControls(reorderingControls, item);
        }
    }
}
