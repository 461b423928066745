using System.Windows.Input;
using ZalviRen.VLP.Models;
using Xamarin.Forms;

namespace ZalviRen.VLP.ViewModels
{
    /// <summary>
    /// Page model of the communication type picker: a Bluetooth sensor is programmed over
    /// Bluetooth or by light, or the user first finds out which type the sensor is.
    /// </summary>
    class CommunicationTypePicker
    {
        private Sensor sensor;

        public string SensorImage
        {
            get
            {
                return sensor.Image;
            }
        }

        public bool SensorSupportsBle
        {
            get
            {
                return sensor.IsBLE;
            }
        }

        public CommunicationTypePicker(Sensor sensor, INavigation navigation)
        {
            this.sensor = sensor;

            OpenBleCommand = new Command(() =>
            {
                NavigationFactory.OpenBLE(navigation, sensor);
            });

            OpenVlpCommand = new Command(() =>
            {
                NavigationFactory.OpenVLPSettings(navigation, sensor);
            });

            OpenDetermineDeviceType = new Command(() =>
            {
                NavigationFactory.OpenBLEDetermineDeviceType(navigation, sensor);
            });
        }

        public ICommand OpenBleCommand { get; }

        public ICommand OpenVlpCommand { get; }

        public ICommand OpenDetermineDeviceType { get; }
    }
}
