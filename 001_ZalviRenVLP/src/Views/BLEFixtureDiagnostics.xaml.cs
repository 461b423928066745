/*
 * Shows diagnostics for a Bluetooth fixture. The constructor hands the page, its toast and
 * identify button, the device and the PIN code to a view model, binds to it, and sets the
 * navigation bar title and subtitle. When the page is popped, the view model is told too.
 */
using Xamarin.Forms;

using ZalviRen.VLP.ViewModels;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Strings;
using ZalviRen.VLP.Bluetooth;
using ZalviRen.VLP.Controls;

namespace ZalviRen.VLP.Views
{
	public partial class BLEFixtureDiagnostics : JalrotraContentPage
	{
        BLEFixtureDiagnosticsVM vm;

        public BLEFixtureDiagnostics(Sensor sensor, IDevice device, string pinCode)
        {
            InitializeComponent ();

            // This runs after InitializeComponent, which assigns the named toast and
            // identifyButton elements that are passed in here.
            vm = new BLEFixtureDiagnosticsVM (this, toast, identifyButton, device, pinCode);
            BindingContext = vm;

            JalrotraNavigationPage.SetCenterTitle (this, StringResources.GetSensorActionBarTitle (sensor));
            JalrotraNavigationPage.SetCenterSubtitle (this, Localization.FixtureDiagnostics);
            JalrotraNavigationPage.SetCenterMode (this, JalrotraNavigationPage.CenterMode.TitleSubtitle);
        }

        public override void OnPopped()
        {
            base.OnPopped ();
            vm.OnPopped ();
        }
	}
}
