// Stand-in for Xamarin.Essentials: runtime permissions. The device's answers are the driver's (EssentialsDriver):
// a check returns the status the driver set (Denied if none); a request is answered by the user (the driver's
// answer for that permission; none given: it throws) or, for storage on Android 13+, refused by Android without
// asking; the result goes through the activity's OnRequestPermissionsResult (MainActivity may change it) to
// Platform.OnRequestPermissionsResult, and becomes the permission's status.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return new TPermission().CheckStatusAsync();
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return new TPermission().RequestAsync();
        }

        public static bool ShouldShowRationale<TPermission>() where TPermission : BasePermission, new()
        {
            return new TPermission().ShouldShowRationale();
        }

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();

            public abstract Task<PermissionStatus> RequestAsync();

            public abstract bool ShouldShowRationale();

            public abstract void EnsureDeclared();
        }

        public class BasePlatformPermission : BasePermission
        {
            public override Task<PermissionStatus> CheckStatusAsync()
            {
                return Task.FromResult(EssentialsDriver.StatusOf(GetType()));
            }

            public override Task<PermissionStatus> RequestAsync()
            {
                return Task.FromResult(Platform.Request(GetType(), AndroidPermissions));
            }

            // The Android permissions it stands for.
            internal virtual string[] AndroidPermissions => new string[0];

            // As Android: after the user denied a request, the app should explain before asking again.
            public override bool ShouldShowRationale()
            {
                return EssentialsDriver.WasDenied(GetType());
            }

            public override void EnsureDeclared()
            {
            }
        }

        public class Camera : BasePlatformPermission
        {
            internal override string[] AndroidPermissions => new[] { "android.permission.CAMERA" };
        }

        public class LocationWhenInUse : BasePlatformPermission
        {
            internal override string[] AndroidPermissions => new[] { "android.permission.ACCESS_COARSE_LOCATION", "android.permission.ACCESS_FINE_LOCATION" };
        }

        public class StorageRead : BasePlatformPermission
        {
            internal override string[] AndroidPermissions => new[] { "android.permission.READ_EXTERNAL_STORAGE" };
        }

        public class StorageWrite : BasePlatformPermission
        {
            internal override string[] AndroidPermissions => new[] { "android.permission.WRITE_EXTERNAL_STORAGE" };
        }
    }
}
