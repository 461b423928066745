namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// One line of the account details: a title and its value, as a read-only settings row.
    /// </summary>
    public class MyAccountInfoItem : SettingsInfoItem
    {
    }
}
