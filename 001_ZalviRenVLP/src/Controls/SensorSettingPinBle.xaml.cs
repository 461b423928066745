/*
 * Sensor setting control built from a SensorSetting item: it loads its XAML, wires the reordering
 * controls to the item, and lets callers reset its pin.
 */
using ZalviRen.VLP.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalviRen.VLP.Strings;

namespace ZalviRen.VLP.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorSettingPinBle : BaseSensorSetting
    {
        public SensorSettingPinBle(SensorSetting item) : base(item)
        {
            InitializeComponent();
            // Must follow InitializeComponent, which assigns the named reorderingControls element
            // from the XAML.
            setupReorderingControls(reorderingControls, item);
        }

        public void ResetPin()
        {
            pin.reset();
        }
    }
}
