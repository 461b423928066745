/*
 * Builds a page whose binding context is a view model made from the given sensor and this page's
 * Navigation, then loads the layout and sets a centered title and subtitle.
 */
using Xamarin.Forms;
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Strings;
using ZalviRen.VLP.ViewModels;

namespace ZalviRen.VLP.Views
{
    public partial class BLECommunicationTypePicker : JalrotraContentPage
    {
        public BLECommunicationTypePicker(Sensor sensor)
        {
            // Create view model
            BindingContext = new BLECommunicationTypePickerVM(sensor, Navigation);

            // The view model is assigned before the layout loads, so XAML bindings find it when
            // first applied.
            InitializeComponent();

            JalrotraNavigationPage.SetCenterTitle(this, StringResources.GetSensorActionBarTitle(sensor));
            JalrotraNavigationPage.SetCenterSubtitle(this, Localization.DeviceTypeTitle);
            // TitleSubtitle mode shows both strings set above.
            JalrotraNavigationPage.SetCenterMode(this, JalrotraNavigationPage.CenterMode.TitleSubtitle);
        }
    }
}
