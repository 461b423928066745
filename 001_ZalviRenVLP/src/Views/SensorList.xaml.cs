/*
 * Forwards this page's lifecycle and edit-mode events to a SensorListVM built in the constructor.
 * Edit state is kept in the sensor flag on EditMode.Instance rather than on the page, and the base
 * class reads and writes that flag. Each handler runs the base step before the view model's.
 */
using ZalviRen.VLP.ViewModels;
using ZalviRen.VLP.Bluetooth;
using Xamarin.Forms;
using ZalviRen.VLP.Strings;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Controls;

namespace ZalviRen.VLP.Views
{
    public partial class SensorList : EditContentPage
    {
        private ViewModels.SensorListVM model;

        public override string HelpFile { get { return "vlp_legacy"; } }

        public SensorList()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates SensorListView before it is handed to
            // the view model.
            model = new ViewModels.SensorListVM(this, this, SensorListView);

            BindingContext = model;
            // Gives the view model this page's Navigation.
            model.InterPageNavigation = Navigation;

            PageInitialize(this);
        }
        /// <summary>
        /// Public and static, so it works on any Page it is given.
        /// </summary>
        public static void PageInitialize(Page page)
        {
            JalrotraNavigationPage.SetCenterMode(page, JalrotraNavigationPage.CenterMode.Logo);
        }
        protected override void onEditModeEnabledClicked()
        {
            base.onEditModeEnabledClicked();

            model.onEditModeEnableClicked();
        }
        protected override void onEditModeSaveClicked()
        {
            base.onEditModeSaveClicked();

            model.onEditModeSaveClicked();
        }
        protected override void onEditModeCancelClicked()
        {
            base.onEditModeCancelClicked();

            model.onEditModeCancelClicked();
        }
        /// <summary>
        /// The flag is shared through EditMode.Instance, not stored per page.
        /// </summary>
        protected override bool IsEditModeEnabled()
        {
            return EditMode.Instance.IsSensorEditEnabled;
        }
        protected override void SetEditModeEnabled(bool enabled)
        {
            EditMode.Instance.IsSensorEditEnabled = enabled;
        }
        protected override void CancelEditMode()
        {
            EditMode.Instance.CancelSensorEditMode();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Called after base.OnAppearing.
            model.OnAppearing();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            model.OnDisappearing();
        }
    }
}
