/*
 * Caches, per sensor id, the list of settings shown for a VLP or BLE sensor, with separate
 * dictionaries for each sensor type behind one lazily created shared instance. GetSettings builds
 * a list on first request from what the sensor's view model reports as supported, then returns
 * that same stored list, so UpdateOrder, SetVisibility and MoveSetting change it in place.
 * UpdateOrder applies saved order and visibility and records that the order was loaded, which
 * IsOrderLoaded then reports. ClearOrder resets only those loaded flags, while ClearAllData also
 * drops the cached lists so they are rebuilt on the next request.
 */
using System;
using System.Collections.Generic;
using ZalviRen.VLP.Utils;

namespace ZalviRen.VLP.Models
{
    public class SensorSettingsData
    {
        /// <summary>
        /// Created on first access to Instance; the constructor is private, so every caller shares
        /// this one cache.
        /// </summary>
        private static SensorSettingsData instance;
        public static SensorSettingsData Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SensorSettingsData();
                }
                return instance;
            }
        }

        private Dictionary<int, List<SensorSetting>> settingsVlp = new Dictionary<int, List<SensorSetting>>();
        /// <summary>
        /// An entry with true means UpdateOrder has run for that sensor id; a missing entry means
        /// the order is not loaded.
        /// </summary>
        private Dictionary<int, bool> orderLoadedVlp = new Dictionary<int, bool>();
        private Dictionary<int, List<SensorSetting>> settingsBle = new Dictionary<int, List<SensorSetting>>();
        private Dictionary<int, bool> orderLoadedBle = new Dictionary<int, bool>();

        private SensorSettingsData()
        {
        }

        private Dictionary<int, List<SensorSetting>> getSetting(int sensorType)
        {
            if (sensorType == SensorSettingsOrder.SENSOR_TYPE_VLP)
                return settingsVlp;
            if (sensorType == SensorSettingsOrder.SENSOR_TYPE_BLE)
                return settingsBle;
            return null;
        }

        public bool IsOrderLoaded(int sensorId, int sensorType)
        {
            if (sensorType == SensorSettingsOrder.SENSOR_TYPE_VLP)
            {
                // A sensor never passed to UpdateOrder has no entry and reads as not loaded; any
                // type other than VLP or BLE also reads false.
                return orderLoadedVlp.ContainsKey(sensorId) ? orderLoadedVlp[sensorId] : false;
            }
            if (sensorType == SensorSettingsOrder.SENSOR_TYPE_BLE)
            {
                return orderLoadedBle.ContainsKey(sensorId) ? orderLoadedBle[sensorId] : false;
            }
            return false;
        }

        public void ClearOrder()
        {
            orderLoadedVlp.Clear();
            orderLoadedBle.Clear();
        }

        public void ClearAllData()
        {
            orderLoadedVlp.Clear();
            orderLoadedBle.Clear();
            settingsBle.Clear();
            settingsVlp.Clear();
        }

        private void setOrderLoaded(int sensorId, int sensorType, bool loaded)
        {
            Dictionary<int, bool> array;
            if (sensorType == SensorSettingsOrder.SENSOR_TYPE_VLP)
            {
                array = orderLoadedVlp;
            }
            else if (sensorType == SensorSettingsOrder.SENSOR_TYPE_BLE)
            {
                array = orderLoadedBle;
            }
            else
            {
                return;
            }

            // Marking as loaded sets or adds true, while clearing removes the entry instead of
            // storing false, which IsOrderLoaded treats the same way.
            if (loaded)
            {
                if (array.ContainsKey(sensorId))
                    array[sensorId] = true;
                else
                    array.Add(sensorId, true);
            }
            else
            {
                array.Remove(sensorId);
            }
        }

        private List<SensorSetting> createSettings(int sensorId, int sensorType)
        {
            Sensor sensor = DataManager.DefaultManager.GetSensorById(sensorId);
            var vm = new ViewModels.SensorSettingsCustomVM(null, sensor, sensorType == SensorSettingsOrder.SENSOR_TYPE_BLE) { AllSettingsVisible = true };
            List<SensorSetting> all = new List<SensorSetting>();
            // Each setting is added only when the view model reports it supported, in this fixed
            // sequence, so a sensor supporting only test mode and photocell gets a two-item list.
            if (vm.IsPinSupported)
                all.Add(new SensorSetting(sensorId, sensorType, 9, 0, SensorSettingType.Pin));
            if (vm.IsTestModeSupported)
                all.Add(new SensorSetting(sensorId, sensorType, 2, 1, SensorSettingType.Testing));
            if (vm.IsOccupancyTimeDelaySupported)
                all.Add(new SensorSetting(sensorId, sensorType, 3, 2, SensorSettingType.Occupancy));
            if (vm.IsDimmingRangeSupported)
                all.Add(new SensorSetting(sensorId, sensorType, 4, 3, SensorSettingType.Trim));
            if (vm.IsDimToOfDelaySupported)
                all.Add(new SensorSetting(sensorId, sensorType, 7, 4, SensorSettingType.DimmingDimToOfTimeDelay));
            if (vm.IsOnModeSupported)
                all.Add(new SensorSetting(sensorId, sensorType, 8, 5, SensorSettingType.DimmingOnMode));
            if (vm.IsPhotocellSupported)
                all.Add(new SensorSetting(sensorId, sensorType, 6, 6, SensorSettingType.Photocell));

            ReorderUtils.SetupUIFlags(all);

            return all;
        }

        public List<SensorSetting> GetSettings(int sensorId, int sensorType)
        {
            Dictionary<int, List<SensorSetting>> dic;
            if (sensorType == SensorSettingsOrder.SENSOR_TYPE_VLP)
            {
                dic = settingsVlp;
            }
            else if (sensorType == SensorSettingsOrder.SENSOR_TYPE_BLE)
            {
                dic = settingsBle;
            }
            else
            {
                return null;
            }

            // A missing list is built and cached before it is returned, so the caller holds the
            // stored object and later edits persist; an unknown sensor type returns null and
            // caches nothing.
            if (!dic.ContainsKey(sensorId))
            {
                List<SensorSetting> all = createSettings(sensorId, sensorType);
                dic.Add(sensorId, all);
                return all;
            }
            return dic[sensorId];
        }

        public void UpdateOrder(int sensorId, int sensorType, Dictionary<int, SensorSettingsOrder> orders)
        {
            // With an empty orders map the list keeps its built order, yet the sensor is still
            // marked as loaded below.
            if (orders.Count > 0)
            {
                List<SensorSetting> settings = GetSettings(sensorId, sensorType);
                foreach (var setting in settings)
                {
                    int id = setting.Id;
                    // Settings whose Id has no entry keep their current order and visibility;
                    // entries for ids not in the list are ignored.
                    if (orders.ContainsKey(id))
                    {
                        SensorSettingsOrder order = orders[id];
                        setting.UIOrder = order.Order;
                        setting.UIIsVisible = order.Visible;
                    }
                }
                // The list is sorted by the newly assigned UI order first, so the flags set up
                // next match the final positions.
                settings.Sort(new UIReorderElementComparer<SensorSetting>());
                ReorderUtils.SetupUIFlags(settings);
            }

            setOrderLoaded(sensorId, sensorType, true);
        }

        public void SetVisibility(int sensorId, int sensorType, int pos, bool visible)
        {
            List<SensorSetting> settings = GetSettings(sensorId, sensorType);

            // Visibility is changed by position in the list, not by setting Id, and the flags are
            // refreshed afterwards.
            ReorderUtils.SetVisibility(pos, visible, settings);

            ReorderUtils.SetupUIFlags(settings);
        }

        public void MoveSetting(int sensorId, int sensorType, int from, int to)
        {
            List<SensorSetting> settings = GetSettings(sensorId, sensorType);

            // UI properties are swapped between the two positions before the element itself is
            // moved, both using the same from and to indexes.
            ReorderUtils.SwapUiProperties(from, to, settings);
            ReorderUtils.Move(from, to, settings);
        }
    }
}
