/*
 * Shows the BLE fixtures available for one sensor. The constructor builds a rows view whose rows
 * are FixtureRowItem controls and passes it, with the toast and the page's resources, to a view
 * model that becomes the binding context. It also sets the header's title and subtitle. Page
 * lifecycle events are forwarded to that model.
 */
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Strings;
using ZalviRen.VLP.ViewModels;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Bluetooth;
using Xamarin.Forms;

namespace ZalviRen.VLP.Views
{
    public partial class BLEDiagnosticsDeviceList : JalrotraContentPage
    {
        private BLEDiagnosticsDeviceListVM model;

        public BLEDiagnosticsDeviceList(Sensor sensor)
        {
            // A fresh dictionary is set before InitializeComponent, and the same instance is later
            // handed to the view model.
            this.Resources = new ResourceDictionary();

            InitializeComponent();

            // The lambda reads the model field when a row is built, not when the lambda is made,
            // so rows built after the assignment below get that view model.
            BLEFixturesRowsView.ViewCreator viewCreator = (baseView, fixture) =>
            {
               return new FixtureRowItem(baseView, bleFixturesList, model, fixture, false, true, null);
            };
            var rowsView = new BLEFixturesRowsView(this, bleFixturesList, viewCreator);
            model = new BLEDiagnosticsDeviceListVM(this, toast, sensor, rowsView, this.Resources);
            BindingContext = model;

            JalrotraNavigationPage.SetCenterTitle(this, StringResources.GetSensorActionBarTitle(sensor));
            JalrotraNavigationPage.SetCenterSubtitle(this, Localization.AvailableBLEFixtures);
            JalrotraNavigationPage.SetCenterMode(this, JalrotraNavigationPage.CenterMode.TitleSubtitle);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            model.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            model.OnDisappearing();
            // Runs after the model's own handler, on the list declared in XAML.
            bleFixturesList.DismissPopup();
        }

        public override void OnPopped()
        {
            base.OnPopped();
            model.OnPopped();
        }
    }
}
