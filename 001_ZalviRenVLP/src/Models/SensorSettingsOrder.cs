namespace ZalviRen.VLP.Models
{
    /// <summary>
    /// Represents settings order for sensor.
    /// </summary>
    public class SensorSettingsOrder
    {
        /// <summary>
        /// Plain public static fields rather than constants, so any code can reassign them;
        /// SensorType values are compared against whatever they hold at the time.
        /// </summary>
        public static int SENSOR_TYPE_VLP = 1;
        public static int SENSOR_TYPE_BLE = 2;

        //The settings row key.
        public string Id { get; set; }
        //The sensor PL ID
        public int SensorId { get; set; }
        //SensorType as SensorSettingsOrder.SENSOR_TYPE_VLP or SensorSettingsOrder.SENSOR_TYPE_BLE
        public int SensorType { get; set; }
        //SettingId represents one of the PL commands
        public int SettingId { get; set; }
        //The order to display this setting.
        public int Order { get; set; }
        //If setting is visible or hidden
        public bool Visible { get; set; }

        public SensorSettingsOrder()
        {
           
        }

        /// <summary>
        /// Id is not set here and stays null until assigned separately.
        /// </summary>
        public SensorSettingsOrder(int sensorId, int sensorType, int settingId, int order, bool visible)
        {
            SensorId = sensorId;
            SensorType = sensorType;
            SettingId = settingId;
            Order = order;
            Visible = visible;
        }

       

    }
}
