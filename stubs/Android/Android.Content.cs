// Stand-in for Xamarin.Android (Mono.Android): Android.Content (Context, Intent) as the head and the OpenID browser use it.
using System;
using System.Collections.Generic;
using Android.Content.PM;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        // The package is the app's head assembly, the one that holds this context's class.
        public virtual string PackageName => GetType().Assembly.GetName().Name;

        public virtual PackageManager PackageManager => new PackageManager();

        public virtual void StartActivity(Intent intent)
        {
            Android.App.ActivityHost.Start(intent);
        }
    }

    public class ContextWrapper : Context
    {
    }

    [Flags]
    public enum ActivityFlags
    {
        SingleTop = 0x20000000,
        ClearTop = 0x04000000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        private readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        /// <summary>
        /// The context is ignored in this stub, which keeps only the type; Android uses it to
        /// supply the package of the component the intent names.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            ActivityType = type;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; }

        public Android.Net.Uri Data { get; private set; }

        public ActivityFlags Flags { get; private set; }

        // The activity class the intent names (explicit intent), or null.
        public Type ActivityType { get; }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            _extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            _extras[name] = value;
            return this;
        }

        public bool HasExtra(string name)
        {
            return _extras.ContainsKey(name);
        }

        public int GetIntExtra(string name, int defaultValue)
        {
            return _extras.TryGetValue(name, out object value) && value is int i ? i : defaultValue;
        }

        public string GetStringExtra(string name)
        {
            return _extras.TryGetValue(name, out object value) ? value as string : null;
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x0080,
        ScreenSize = 0x0400
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        // The installed package is the head assembly of that name; its version is the app's VersionName.
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            // The flags argument is ignored here; in Android it chooses which extra parts of
            // PackageInfo get filled, such as activities or signatures.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var name = assembly.GetName();
                if (name.Name == packageName)
                {
                    return new PackageInfo { VersionName = name.Version.ToString(3) };
                }
            }
            // An unknown package throws InvalidOperationException here, unlike Android, which
            // throws PackageManager.NameNotFoundException, so a catch for that type will not see
            // this.
            throw new InvalidOperationException($"Package not found: {packageName}");
        }
    }
}
