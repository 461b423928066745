/*
 * Builds its view model through the factory delegate it is given, passing itself and the toast
 * element, then binds to that view model and sets the navigation bar's title from the sensor and
 * its subtitle to push programming. Popping the page is passed on to the view model.
 */
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Strings;
using ZalviRen.VLP.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalviRen.VLP.Views
{
    public partial class PushVlpPage : JalrotraContentPage
    {
        public override string HelpFile => "vlp_legacy";

        private PushVlpPageBaseVM vm;

        public PushVlpPage(CreateViewModel viewModelCreator, Sensor sensor)
        {
            Resources = new ResourceDictionary();
            InitializeComponent();

            // The view model is created after InitializeComponent, because the toast element it
            // receives is only set there.
            vm = viewModelCreator(this, toast);
            // The view model gets the page's own resource dictionary, made just above, to fill.
            vm.Initialize(Resources);
            BindingContext = vm;

            JalrotraNavigationPage.SetCenterTitle(this, StringResources.GetSensorActionBarTitle(sensor));
            JalrotraNavigationPage.SetCenterSubtitle(this, Localization.PushProgramming);
            JalrotraNavigationPage.SetCenterMode(this, JalrotraNavigationPage.CenterMode.TitleSubtitle);
        }

        public override void OnPopped()
        {
            base.OnPopped();
            vm.OnPopped();
        }

        public delegate PushVlpPageBaseVM CreateViewModel(IBaseView view, ToastMessage toast);
    }
}
