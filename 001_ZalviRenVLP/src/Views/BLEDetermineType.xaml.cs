/*
 * Page that finds a sensor's device type: it builds a fixture-row list view, hands it with the
 * sensor to a view model that serves as the binding context, and forwards appearing, disappearing
 * and popping to that model.
 */
using Xamarin.Forms;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.ViewModels;
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Bluetooth;

namespace ZalviRen.VLP.Views
{
    public partial class BLEDetermineType : JalrotraContentPage
    {
        private BLEDetermineTypeVM model;

        public override string HelpFile { get; } = "vlp_legacy";

        public static void PageInitialize(Page page)
        {
            JalrotraNavigationPage.SetCenterTitle(page, Strings.Localization.DetermineDeviceType);
            JalrotraNavigationPage.SetCenterSubtitle(page, Strings.Localization.BLETest);
            JalrotraNavigationPage.SetCenterMode(page, JalrotraNavigationPage.CenterMode.TitleSubtitle);
        }

        public BLEDetermineType(Sensor sensor)
        {
            // The view model receives this same dictionary, so it must exist before the model is
            // built.
            Resources = new ResourceDictionary();

            InitializeComponent();

            // The factory reads the model field only when a row is created, so rows built before
            // the model is assigned would get null.
            BLEFixturesRowsView view = new BLEFixturesRowsView (
                this,
                bleFixturesList,
                (IBaseView baseView, IDevice fixture) =>
                    new FixtureRowItem (baseView, bleFixturesList, model, fixture, false, false, null)
            );

            model = new BLEDetermineTypeVM(this, toast, sensor, view, Resources);

            BindingContext = model;

            PageInitialize(this);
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

            // Closes any popup the fixture list has open once the page is no longer shown.
            bleFixturesList.DismissPopup();
        }

        public override void OnPopped()
        {
            base.OnPopped();

            model.OnPopped();
        }
    }
}
