/*
 * Device list for BLE diagnostics: the base push-programming view model with select/deselect all
 * turned off, passing null and false for the remaining base arguments.
 */
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Views;
using Xamarin.Forms;

namespace ZalviRen.VLP.ViewModels
{
    class BLEDiagnosticsDeviceListVM : BLEPushProgrammingProfileVM
    {
        public override bool SelectDeselectAllEnabled => false;

        public BLEDiagnosticsDeviceListVM(IBaseView view, ToastMessage toastMessage, Sensor sensor, BLEFixturesRowsView fixtureView, ResourceDictionary resources) : 
            base(view, toastMessage, sensor, null, fixtureView, resources, false)
        { }
    }
}
