/*
 * Exposes a sensor's image, name, description and BLE support for binding. It also provides two
 * commands that use NavigationFactory to open either BLE settings or the BLE diagnostics device
 * list for that same sensor.
 */
using System.Windows.Input;
using ZalviRen.VLP.Models;
using Xamarin.Forms;

namespace ZalviRen.VLP.ViewModels
{
    class BLECommunicationTypePickerVM
    {
        private Sensor sensor;

        public string SensorImage
        {
            get
            {
                return sensor.Image;
            }
        }

        public string SensorName
        {
            get
            {
                return sensor.Name;
            }
        }

        public string SensorDescription
        {
            get
            {
                return sensor.Description;
            }
        }

        public bool SensorSupportsBle
        {
            get
            {
                return sensor.IsBLE;
            }
        }

        /// <summary>
        /// Both commands are built once here and capture the navigation and sensor passed in. Later
        /// calls reuse them, and they do not read the sensor field.
        /// </summary>
        public BLECommunicationTypePickerVM(Sensor sensor, INavigation navigation)
        {
            this.sensor = sensor;

            OpenBLESettings = new Command(() =>
            {
                NavigationFactory.OpenBLESettings(navigation, sensor);
            });

            OpenBLEDiagnostics = new Command(() =>
            {
                NavigationFactory.OpenBLEDiagnosticsDeviceList(navigation, sensor);
            });
        }

        public ICommand OpenBLESettings { get; }

        public ICommand OpenBLEDiagnostics { get; }
    }
}
