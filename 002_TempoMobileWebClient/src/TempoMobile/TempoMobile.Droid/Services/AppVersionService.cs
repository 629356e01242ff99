/*
 * Returns the installed app's version name by looking up its own package info through the context
 * returned by Utils.GetActivityContext.
 */
using Android.Content.PM;
using Plugin.CurrentActivity;
using TempoMobile.Core;
using TempoMobile.Core.CrashReporting;
using FenveRix.SharedUtils;
namespace TempoMobile.Droid
{
    public class AppVersionService : IAppVersionService
    {
        public string GetVersion()
        {
            var context = Utils.GetActivityContext();
            // Flag 0 requests no extra package details; VersionName is the display string, not the
            // integer version code.
            var version = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
            return version;
        }
    }
}
