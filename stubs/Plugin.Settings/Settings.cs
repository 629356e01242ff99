// Stand-in for Plugin.Settings (+ .Abstractions): the app's settings, kept as text in a JSON file in the app's
// data folder (Xamarin.Essentials.FileSystem.AppDataDirectory), "<fileName or settings>.json", so they last from
// one start to the next. The folder is read on every call: the host may set it after the first use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using Plugin.Settings.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// This stub declares only the string, bool, int, long and DateTime overloads, while the real
    /// ISettings also has double, float, decimal and Guid overloads, plus Remove, Clear and
    /// Contains.
    /// </summary>
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);
        int GetValueOrDefault(string key, int defaultValue, string fileName = null);
        long GetValueOrDefault(string key, long defaultValue, string fileName = null);
        DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null);

        bool AddOrUpdateValue(string key, string value, string fileName = null);
        bool AddOrUpdateValue(string key, bool value, string fileName = null);
        bool AddOrUpdateValue(string key, int value, string fileName = null);
        bool AddOrUpdateValue(string key, long value, string fileName = null);
        bool AddOrUpdateValue(string key, DateTime value, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new SettingsImplementation();
    }

    internal class SettingsImplementation : ISettings
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, Dictionary<string, string>> _files = new Dictionary<string, Dictionary<string, string>>();

        public string GetValueOrDefault(string key, string defaultValue, string fileName = null) => Get(key, fileName) ?? defaultValue;
        public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null) => Get(key, fileName) is string s ? bool.Parse(s) : defaultValue;
        public int GetValueOrDefault(string key, int defaultValue, string fileName = null) => Get(key, fileName) is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        public long GetValueOrDefault(string key, long defaultValue, string fileName = null) => Get(key, fileName) is string s ? long.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        public DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null) => Get(key, fileName) is string s ? DateTime.FromBinary(long.Parse(s, CultureInfo.InvariantCulture)) : defaultValue;

        public bool AddOrUpdateValue(string key, string value, string fileName = null) => Set(key, value, fileName);
        public bool AddOrUpdateValue(string key, bool value, string fileName = null) => Set(key, value.ToString(), fileName);
        public bool AddOrUpdateValue(string key, int value, string fileName = null) => Set(key, value.ToString(CultureInfo.InvariantCulture), fileName);
        public bool AddOrUpdateValue(string key, long value, string fileName = null) => Set(key, value.ToString(CultureInfo.InvariantCulture), fileName);
        public bool AddOrUpdateValue(string key, DateTime value, string fileName = null) => Set(key, value.ToBinary().ToString(CultureInfo.InvariantCulture), fileName);

        private string Get(string key, string fileName)
        {
            lock (_lock)
            {
                return Load(fileName).TryGetValue(key, out string value) ? value : null;
            }
        }

        // A null value removes the key, as Plugin.Settings does.
        private bool Set(string key, string value, string fileName)
        {
            lock (_lock)
            {
                var values = Load(fileName);
                values.TryGetValue(key, out string old);
                if (old == value)
                {
                    return false;
                }
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }
                // Written aside and moved over the file, as the platform's store commits: a reader never finds it half written.
                var temp = PathOf(fileName) + "." + Guid.NewGuid().ToString("N") + ".tmp";
                File.WriteAllText(temp, JsonSerializer.Serialize(values));
                File.Move(temp, PathOf(fileName), true);
                return true;
            }
        }

        private Dictionary<string, string> Load(string fileName)
        {
            var path = PathOf(fileName);
            if (!_files.TryGetValue(path, out var values))
            {
                values = File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                    : new Dictionary<string, string>();
                _files[path] = values;
            }
            return values;
        }

        private static string PathOf(string fileName)
        {
            return Path.Combine(FileSystem.AppDataDirectory, (fileName ?? "settings") + ".json");
        }
    }
}
