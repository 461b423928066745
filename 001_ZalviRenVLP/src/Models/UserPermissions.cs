/*
 * Exposes two permission flags. BLEDiagnostics is held here and broadcasts user_admin_changed only
 * when its value actually changes. ShowAllSensors has no storage of its own and reads and writes
 * SensorsData.Instance, so it is shared.
 */
using ZalviRen.VLP.Utils;

namespace ZalviRen.VLP.Models
{
    public class UserPermissions
    {

        bool _BLEDiagnostics = false;
        public bool BLEDiagnostics
        {
            get
            {
                return _BLEDiagnostics;
            }
            set
            {
                if (_BLEDiagnostics != value)
                {
                    _BLEDiagnostics = value;
                    BroadcastManager.Instance.SendMessage("user_admin_changed");
                }
            }
        }

        public bool ShowAllSensors
        {
            get
            {
                return SensorsData.Instance.ShowAllSensors;
            }
            set
            {
                SensorsData.Instance.ShowAllSensors = value;
            }
        }

    }
}
