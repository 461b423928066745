/*
 * Holds the PIN for a sensor's factory reset. It is seeded from the data manager's stored PIN for
 * the BLE or non-BLE kind and saved back there. Each change to Pin is persisted at once and
 * signalled through PinCodeChangedEvent. Programming is enabled only when the PIN has the length
 * required for the sensor kind.
 */
using ZalviRen.VLP.LightProtocol;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Views;
using Xamarin.Forms;

namespace ZalviRen.VLP.ViewModels
{
    public class SensorSettingsFactoryResetVM
    {
        public delegate void PinCodeChanged();
        public event PinCodeChanged PinCodeChangedEvent;

        private string pin;
        private string pinDefault;

        public Sensor Sensor { get; private set; }
        public bool IsBle { get; private set; }

        public SensorSettingsFactoryResetVM(Sensor sensor, bool ble)
        {
            this.Sensor = sensor;
            this.IsBle = ble;

            pin = DataManager.DefaultManager.GetSensorPin(ble);
            // pinDefault keeps the value loaded here, so later edits to Pin do not change it.
            pinDefault = pin;
        }

        public string Pin
        {
            get => pin;
            set
            {
                if (pin != value)
                {
                    pin = value;
                    DataManager.DefaultManager.SetSensorPin(IsBle, value);
                    PinCodeChangedEvent?.Invoke();
                }
            }
        }

        public string PinDefault
        {
            get
            {
                if (pinDefault == null)
                {
                    return "";
                }
                else
                {
                    return pinDefault;
                }
            }
        }

        public bool IsEditModeEnabled => false;

        public bool IsProgrammingEnabled
        {
            // Six characters for BLE and three otherwise, and a null PIN gives false. Only the
            // length is checked.
            get => pin?.Length == (IsBle ? 6 : 3);
        }
    }
}
