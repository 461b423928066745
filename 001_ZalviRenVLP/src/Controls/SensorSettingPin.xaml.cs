/*
 * Shows one sensor setting in a compiled XAML view, sets up its reordering controls, and lets
 * callers reset its pin.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalviRen.VLP.Controls
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class SensorSettingPin : BaseSensorSetting
  {
    public SensorSettingPin(Models.SensorSetting item) : base(item)
    {
      InitializeComponent();
      setupReorderingControls(reorderingControls, item);
    }

    public void ResetPin()
    {
      pin.reset();
    }
  }
}
