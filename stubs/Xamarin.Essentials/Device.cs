// Stand-in for Xamarin.Essentials: the device the app runs on (an Android phone), its data folder, and the
// platform set-up calls of MainActivity.
using System;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform
    {
        private readonly string _name;

        private DevicePlatform(string name)
        {
            _name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left._name == right._name;

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => left._name != right._name;

        public override bool Equals(object obj) => obj is DevicePlatform other && other == this;

        public override int GetHashCode() => _name?.GetHashCode() ?? 0;
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;

        // Android 13 (API 33).
        public static Version Version { get; } = new Version(13, 0);
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double height, double density)
        {
            Height = height;
            Density = density;
        }

        // Pixels.
        public double Height { get; }

        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        // An xxhdpi phone, 1080 x 1920 pixels.
        public static DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(1920, 3.0);
    }

    public static class FileSystem
    {
        /// <summary>
        /// The app's data folder: the one the Android host runs the app in (ActivityHost.DataFolder), else
        /// TEMPO_DATA_DIR, else a TempoMobile folder under the user's local application data. Created if missing.
        /// </summary>
        public static string AppDataDirectory
        {
            get
            {
                var folder = ActivityHost.DataFolder
                    ?? Environment.GetEnvironmentVariable("TEMPO_DATA_DIR")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TempoMobile");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>
        /// The cache folder sits inside the data folder here; on Android, Xamarin.Essentials
        /// returns the app's cache directory, a separate folder beside its files directory.
        /// </summary>
        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(AppDataDirectory, "cache")).FullName;
    }

    public static class Platform
    {
        private const int RequestCode = 24601;
        private static Activity _activity;
        private static bool _granted;

        public static void Init(Activity activity, Bundle bundle)
        {
            _activity = activity;
        }

        /// <summary>
        /// The request code and permission names are ignored, and one shared flag keeps only
        /// whether every result is Granted; Xamarin.Essentials instead uses the code to match the
        /// result to its pending request.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            _granted = Array.TrueForAll(grantResults, r => r == Permission.Granted);
        }

        internal static PermissionStatus Request(Type permission, string[] androidPermissions)
        {
            // Android 13 refuses the storage permissions without asking the user.
            var storage = Array.Exists(androidPermissions, p => p.EndsWith("_EXTERNAL_STORAGE"));
            var answer = storage && DeviceInfo.Version.Major >= 13 ? PermissionStatus.Denied : EssentialsDriver.AnswerTo(permission);
            var results = Array.ConvertAll(androidPermissions, p => answer == PermissionStatus.Granted ? Permission.Granted : Permission.Denied);
            if (_activity != null)
            {
                _activity.OnRequestPermissionsResult(RequestCode, androidPermissions, results);
            }
            else
            {
                OnRequestPermissionsResult(RequestCode, androidPermissions, results);
            }
            var status = _granted ? PermissionStatus.Granted : answer == PermissionStatus.Granted ? PermissionStatus.Denied : answer;
            EssentialsDriver.Record(permission, status);
            return status;
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }
}
