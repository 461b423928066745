/*
 * Shows a fixture list page whose view model comes from a factory passed to the constructor. Each
 * fixture is wrapped in a checkable row, and ticking or unticking a row adds or removes that
 * fixture in the view model's selection. Page lifecycle events are passed on to the view model and
 * the progress control.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalviRen.VLP.Bluetooth;
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.ViewModels;

namespace ZalviRen.VLP.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BLEPushProgramming : JalrotraContentPage
    {
        /// <summary>
        /// Set once in the constructor from the factory, then read by the row factory and the
        /// lifecycle overrides.
        /// </summary>
        private BLEPushProgrammingBaseVM model;

        public static void PageInitialize(Page page)
        {
            JalrotraNavigationPage.SetCenterTitle(page, Strings.Localization.BLECustomSettings); 
            JalrotraNavigationPage.SetCenterSubtitle(page, Strings.Localization.PushProgramming);
            JalrotraNavigationPage.SetCenterMode(page, JalrotraNavigationPage.CenterMode.TitleSubtitle); 
        }

        public override string HelpFile { get; } = "vlp_legacy";

        public delegate BLEPushProgrammingBaseVM CreateViewModel(IBaseView view, ToastMessage toast, BLEFixturesRowsView fixturesListView, ResourceDictionary resources);

        public BLEPushProgramming(CreateViewModel viewModelCreator)
        {
            // This same dictionary instance is later handed to the view model factory.
            Resources = new ResourceDictionary();
            // Creates the named controls used below, so it must run before any of them is touched.
            InitializeComponent();

            // Runs once per fixture when a row is built, and reads this.model at that moment
            // rather than when the lambda is created.
            var fixturesListView = new BLEFixturesRowsView(this, bleFixturesList, (baseView, fixture) =>
            {
                var item = new FixtureRowItem(baseView,
                                              this.bleFixturesList,
                                              this.model,
                                              fixture,
                                              true,
                                              false,
                                              this.model.Pin);

                // Each row gets its own handler, so a checkbox change only updates that row's
                // fixture in the selection.
                item.CheckBox.CheckedChangedEvent += (isChecked) =>
                {
                    if (isChecked)
                    {
                        this.model.AddSelectedFixture(item.Fixture);
                    }
                    else
                    {
                        this.model.RemoveSelectedFixture(item.Fixture);
                    }
                };
                return item;
            });

            model = viewModelCreator(this, toast, fixturesListView, Resources);
            BindingContext = model;
            // The progress and finish toast controls are given the model as their binding context
            // explicitly.
            bleProgress.BindingContext = model;
            bleFinishToast.BindingContext = model;

            PageInitialize(this);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            model.OnAppearing();
            bleProgress.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            model.OnDisappearing();
            // Closes any popup the list still has open when the page goes away.
            bleFixturesList.DismissPopup();
            bleProgress.OnDisappearing();
        }

        public override void OnPopped()
        {
            base.OnPopped();

            model.OnPopped();
        }
    }
}
