/*
 * Builds a trim settings view for a sensor setting by loading its XAML layout, then attaching
 * reordering controls for that setting.
 */
using ZalviRen.VLP.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalviRen.VLP.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorSettingTrim
    {
        public SensorSettingTrim(SensorSetting item) : base(item)
        {
            InitializeComponent();

            // Must follow InitializeComponent, which assigns the XAML-named reorderingControls
            // element.
            setupReorderingControls(reorderingControls, item);
        }
    }
}
