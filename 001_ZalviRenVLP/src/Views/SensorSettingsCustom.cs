using System.Collections.Generic;
using Xamarin.Forms;
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.ViewModels;

namespace ZalviRen.VLP.Views
{
    /// <summary>
    /// The custom settings of a sensor: one SensorSetting control per setting group, in the
    /// groups' order, all bound to the view model.
    /// </summary>
    public class SensorSettingsCustom : StackLayout
    {
        /// <summary>
        /// Handing this view to the view model starts loading the setting groups, which come back
        /// through ShowSettings.
        /// </summary>
        public SensorSettingsCustom(SensorSettingsCustomVM vm)
        {
            Spacing = 0;
            BindingContext = vm;
            vm.Page = this;
        }

        public void ShowSettings(List<SensorSetting> settings, bool ble)
        {
            Children.Clear();
            foreach (SensorSetting setting in settings)
            {
                Children.Add(createSetting(setting, ble));
            }
        }

        /// <summary>
        /// Puts the default PIN back into the PIN group.
        /// </summary>
        public void ResetPin()
        {
            foreach (View view in Children)
            {
                (view as SensorSettingPin)?.ResetPin();
                (view as SensorSettingPinBle)?.ResetPin();
            }
        }

        private BaseSensorSetting createSetting(SensorSetting setting, bool ble)
        {
            switch (setting.Type)
            {
                case SensorSettingType.Pin:
                    return ble ? (BaseSensorSetting)new SensorSettingPinBle(setting) : new SensorSettingPin(setting);
                case SensorSettingType.Testing:
                    return new SensorSettingTesting(setting);
                case SensorSettingType.Occupancy:
                    return new SensorSettingOccupancy(setting);
                case SensorSettingType.Trim:
                    return new SensorSettingTrim(setting);
                case SensorSettingType.DimmingOnMode:
                    return new SensorSettingDimmingOnMode(setting);
                case SensorSettingType.DimmingDimToOfTimeDelay:
                    return new SensorSettingDimmingDimToOfTimeDelay(setting);
                default:
                    return new SensorSettingPhotocell(setting);
            }
        }
    }
}
