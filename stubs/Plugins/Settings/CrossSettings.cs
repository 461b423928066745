// Stand-in for Plugin.Settings (Xam.Plugins.Settings): the app's key/value settings, kept in
// $HOME/.zalviren/settings.json so they outlive a restart, as the phone's preferences do.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static readonly Lazy<ISettings> implementation = new Lazy<ISettings>(() => new FileSettings());

        public static ISettings Current => implementation.Value;
    }

    class FileSettings : ISettings
    {
        readonly object sync = new object();
        readonly string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".zalviren", "settings.json");
        readonly JObject values;

        public FileSettings()
        {
            // Dates stay strings, so a value reads back exactly as it was written.
            values = File.Exists(path)
                ? JsonConvert.DeserializeObject<JObject>(File.ReadAllText(path), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None })
                : new JObject();
        }

        /// <summary>
        /// Plugin.Settings' overloads also take an optional file name, while here every value goes
        /// to the one settings file.
        /// </summary>
        public bool AddOrUpdateValue(string key, string value) => set(key, value);
        public bool AddOrUpdateValue(string key, bool value) => set(key, value);
        public bool AddOrUpdateValue(string key, int value) => set(key, value);

        public string GetValueOrDefault(string key, string defaultValue) => get(key, defaultValue);
        public bool GetValueOrDefault(string key, bool defaultValue) => get(key, defaultValue);
        public int GetValueOrDefault(string key, int defaultValue) => get(key, defaultValue);

        bool set(string key, object value)
        {
            lock (sync)
            {
                values[key] = value == null ? JValue.CreateNull() : new JValue(value);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, values.ToString());
                return true;
            }
        }

        T get<T>(string key, T defaultValue)
        {
            lock (sync)
            {
                JToken token = values[key];
                return token == null || token.Type == JTokenType.Null ? defaultValue : token.ToObject<T>();
            }
        }
    }
}
