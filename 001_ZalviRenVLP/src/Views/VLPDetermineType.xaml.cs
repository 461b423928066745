using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Strings;
using ZalviRen.VLP.ViewModels;
using Xamarin.Forms;

namespace ZalviRen.VLP.Views
{
    /// <summary>
    /// Tests whether a sensor answers to light: Send asks for the PIN, flashes the curtsy frame and
    /// then asks whether the sensor reacted.
    /// </summary>
    public partial class VLPDetermineType : JalrotraContentPage
    {
        public override string HelpFile { get; } = "vlp_legacy";

        private VLPDetermineTypeVM vm;

        public VLPDetermineType(Sensor sensor)
        {
            // The Send button's DynamicResource style is written into this dictionary by the view
            // model.
            Resources = new ResourceDictionary();
            InitializeComponent();

            vm = new VLPDetermineTypeVM(this, sensor);
            vm.Initialize(Resources);
            BindingContext = vm;

            JalrotraNavigationPage.SetCenterTitle(this, Localization.DetermineDeviceType);
            JalrotraNavigationPage.SetCenterSubtitle(this, Localization.DeviceTypeVLP);
            JalrotraNavigationPage.SetCenterMode(this, JalrotraNavigationPage.CenterMode.TitleSubtitle);
        }

        /// <summary>
        /// A cancelled dialog sends nothing; an entered PIN goes to the view model, which checks it
        /// and sends.
        /// </summary>
        public void OpenPinDialog()
        {
            var d = new EntryDialog
            {
                MaxLength = 3,
                Title = Localization.VLPPinDialogTitle,
                KeyboardType = Keyboard.Numeric
            };

            d.OnDialogDismissed += e =>
            {
                if (e.ResultOK)
                {
                    vm.SendVLPSignal(e.ResultText);
                }
            };

            d.Show();
        }

        public override void OnPopped()
        {
            base.OnPopped();
            vm.OnPopped();
        }
    }
}
