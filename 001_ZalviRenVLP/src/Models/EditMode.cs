namespace ZalviRen.VLP.Models
{
    /// <summary>
    /// Process-wide edit state of the sensor list and of the sensor settings page, so it outlives
    /// the pages that show it.
    /// </summary>
    public class EditMode
    {
        private static EditMode instance;

        public static EditMode Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EditMode();
                }
                return instance;
            }
        }

        private EditMode()
        {
        }

        public bool IsSensorEditEnabled { get; set; }

        public bool IsSensorSettingsEditEnabled { get; set; }

        /// <summary>
        /// Leaves edit mode without saving: the cached order is dropped, so the next load reads the
        /// saved order again.
        /// </summary>
        public void CancelSensorEditMode()
        {
            IsSensorEditEnabled = false;
            DataManager.DefaultManager.InvalidateSensorOrdersCache();
        }

        public void CancelSensorSettingsEditMode()
        {
            IsSensorSettingsEditEnabled = false;
            DataManager.DefaultManager.InvalidateSensorSettingOrdersCache();
        }
    }
}
