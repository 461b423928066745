/*
 * Builds a page for one sensor: its view model gets the sensor and this page's navigation, and the
 * centered header shows a sensor-based title over a localized subtitle.
 */
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Strings;
using Xamarin.Forms;

namespace ZalviRen.VLP.Views
{
    public partial class CommunicationTypePicker : JalrotraContentPage
    {
        public override string HelpFile { get; } = "vlp_legacy";

        public CommunicationTypePicker(Sensor sensor)
        {
            // Set before InitializeComponent so the XAML bindings resolve against the view model
            // as soon as they are created.
            BindingContext = new ViewModels.CommunicationTypePicker(sensor, Navigation);
            InitializeComponent();

            JalrotraNavigationPage.SetCenterTitle(this, StringResources.GetSensorActionBarTitle(sensor));
            JalrotraNavigationPage.SetCenterSubtitle(this, Localization.DeviceTypeTitle);
            JalrotraNavigationPage.SetCenterMode(this, JalrotraNavigationPage.CenterMode.TitleSubtitle);
        }
    }
}
