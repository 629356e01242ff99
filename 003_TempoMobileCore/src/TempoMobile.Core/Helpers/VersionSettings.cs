/*
 * Exposes three typed values kept in a Plugin.Settings ISettings store, each read with a fixed key
 * and default and written back with AddOrUpdateValue. The store comes from AppSettings, which
 * resolves CrossSettings.Current on first read unless another ISettings has been assigned before.
 */
using System;
using System.Threading;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace TempoMobile.Core.Helpers
{
    public static class VersionSettings
    {
        static Lazy<ISettings> _appSettings;

        private const string SettingsKey = "settings_key";
        private static readonly string SettingsDefault = string.Empty;

        private const string BreakKey = "break";
        private static readonly bool BreakDefault = false;

        private const string ASSEMBLY_VERSION_KEY = "ASSEMBLY_VERSION_KEY";
        private static readonly string ASSEMBLY_VERSION_DEFAULT = "0.0.0.0";

        public static ISettings AppSettings
        {
            get
            {
                // The Lazy is built only on the first read, so CrossSettings.Current is not
                // touched until a setting is actually used.
                if (_appSettings == null)
                {
                    _appSettings = new Lazy<ISettings>(() => CrossSettings.Current, LazyThreadSafetyMode.PublicationOnly);
                }
                return _appSettings.Value;
            }
            set
            {
                // Assigning replaces the Lazy, so every later read and write goes to the given
                // instance instead of CrossSettings.Current.
                _appSettings = new Lazy<ISettings>(() => value, LazyThreadSafetyMode.PublicationOnly);
            }
        }

        public static string GeneralSettings
        {
            get => AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault);
            set => AppSettings.AddOrUpdateValue(SettingsKey, value);
        }

        public static bool Break
        {
            get => AppSettings.GetValueOrDefault(BreakKey, BreakDefault);
            set => AppSettings.AddOrUpdateValue(BreakKey, value);
        }

        public static string ApiAssemblyVersion
        {
            get => AppSettings.GetValueOrDefault(ASSEMBLY_VERSION_KEY, ASSEMBLY_VERSION_DEFAULT);
            set => AppSettings.AddOrUpdateValue(ASSEMBLY_VERSION_KEY, value);
        }
    }
}
