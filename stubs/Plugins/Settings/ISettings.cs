// Stand-in for Plugin.Settings.Abstractions.ISettings: the members the app calls.
namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Plugin.Settings' interface also covers more value types and an optional file name.
    /// </summary>
    public interface ISettings
    {
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, bool value);
        bool AddOrUpdateValue(string key, int value);
        string GetValueOrDefault(string key, string defaultValue);
        bool GetValueOrDefault(string key, bool defaultValue);
        int GetValueOrDefault(string key, int defaultValue);
    }
}
