/*
 * Screen for determining a fixture's type over BLE. It reuses BLEPushProgrammingProfileVM, passing
 * null and false for the base's remaining arguments, disables select/deselect all, and adds
 * commands that open BLE settings or push the VLP determine-type page for the same sensor.
 */
using System.Windows.Input;
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Views;
using Xamarin.Forms;

namespace ZalviRen.VLP.ViewModels
{
    public class BLEDetermineTypeVM : BLEPushProgrammingProfileVM
    {
        public override bool SelectDeselectAllEnabled => false;

        public BLEDetermineTypeVM(IBaseView view, ToastMessage toastMessage, Sensor sensor, BLEFixturesRowsView fixturesView, ResourceDictionary res) :
            base(view, toastMessage, sensor, null, fixturesView, res, false)
        {

        }

        /// <summary>
        /// Each read of this property builds a new Command. View.Navigation and Sensor are read
        /// when the command executes, not when the property is read.
        /// </summary>
        public ICommand OpenBLESettings
        {
            get
            {
                return new Command(() =>
                {
                    NavigationFactory.OpenBLESettings(View.Navigation, Sensor);
                });
            }
        }

        public ICommand OpenVLPDetermineType
        {
            get
            {
                return new Command(() =>
                {
                    View.Navigation.PushAsync(NavigationFactory.CreateVLPDetermineDeviceType(Sensor));
                });
            }
        }
    }
}
