/*
 * Stand-in for the Plugin.Settings package (not served by any registry here): a key/value store
 * kept in one JSON file, so settings survive a restart. The file is ORDERCENTRAL_SETTINGS_FILE when
 * that environment variable is set, else settings.json in the user's personal folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Unlike the plugin's ISettings, this one has only bool, int, string and DateTime overloads,
    /// no optional file name argument, and no Remove, Clear or Contains.
    /// </summary>
    public interface ISettings
    {
        bool GetValueOrDefault(string key, bool defaultValue);
        int GetValueOrDefault(string key, int defaultValue);
        string GetValueOrDefault(string key, string defaultValue);
        DateTime GetValueOrDefault(string key, DateTime defaultValue);
        bool AddOrUpdateValue(string key, bool value);
        bool AddOrUpdateValue(string key, int value);
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, DateTime value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        private static readonly Lazy<ISettings> Settings = new Lazy<ISettings>(() => new FileSettings(
            Environment.GetEnvironmentVariable("ORDERCENTRAL_SETTINGS_FILE") ??
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "settings.json")));

        public static ISettings Current => Settings.Value;
    }

    public class FileSettings : ISettings
    {
        private readonly string path;
        private readonly Dictionary<string, string> values;

        public FileSettings(string path)
        {
            this.path = path;
            values = File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
                : new Dictionary<string, string>();
        }

        public bool GetValueOrDefault(string key, bool defaultValue) => Get(key, defaultValue, bool.Parse);
        public int GetValueOrDefault(string key, int defaultValue) => Get(key, defaultValue, int.Parse);
        public string GetValueOrDefault(string key, string defaultValue) => Get(key, defaultValue, s => s);

        public DateTime GetValueOrDefault(string key, DateTime defaultValue) =>
            Get(key, defaultValue, s => DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));

        public bool AddOrUpdateValue(string key, bool value) => Set(key, value.ToString());
        public bool AddOrUpdateValue(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public bool AddOrUpdateValue(string key, string value) => Set(key, value);
        public bool AddOrUpdateValue(string key, DateTime value) => Set(key, value.ToString("o", CultureInfo.InvariantCulture));

        private T Get<T>(string key, T defaultValue, Func<string, T> parse)
        {
            lock (values)
            {
                return values.TryGetValue(key, out var text) && text != null ? parse(text) : defaultValue;
            }
        }

        private bool Set(string key, string value)
        {
            lock (values)
            {
                values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                // Unlike the plugin, which writes to each platform's preferences store, this stub
                // rewrites the whole file on every change.
                File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
                return true;
            }
        }
    }
}
