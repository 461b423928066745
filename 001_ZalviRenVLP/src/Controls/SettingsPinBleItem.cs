namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// The PIN row of a Bluetooth sensor, whose PIN has six digits instead of three.
    /// </summary>
    public class SettingsPinBleItem : SettingsPinItem
    {
    }
}
