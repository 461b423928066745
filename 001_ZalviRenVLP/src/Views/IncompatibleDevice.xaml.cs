/*
 * Shows a page for a sensor, with the sensor's action-bar title as heading and a localized
 * incompatible-or-unresponsive message as subtitle.
 */
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Strings;
using ZalviRen.VLP.ViewModels;

namespace ZalviRen.VLP.Views
{
    public partial class IncompatibleDevice : JalrotraContentPage
    {
        public override string HelpFile { get; } = "vlp_legacy";
        public IncompatibleDevice(Sensor sensor)
        {
            // Set before InitializeComponent so bindings in the XAML find the view model, which
            // gets this page's Navigation.
            BindingContext = new IncompatibleDeviceVM(Navigation);
            InitializeComponent();

            JalrotraNavigationPage.SetCenterTitle(this, StringResources.GetSensorActionBarTitle(sensor));
            JalrotraNavigationPage.SetCenterSubtitle(this, Localization.IncompatibleUnresponsiveDevice);
            // Displays both the title and the subtitle set above.
            JalrotraNavigationPage.SetCenterMode(this, JalrotraNavigationPage.CenterMode.TitleSubtitle);
        }
    }
}
