// Stand-in for Xamarin.Android (Mono.Android): Android.App (Activity and its attributes), and the host that runs
// an activity's lifecycle as Android does (ActivityHost: the driver's way to start the app).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
    }

    public class Application : ContextWrapper
    {
    }

    public class Activity : ContextWrapper
    {
        public Intent Intent { get; set; }

        public Window Window { get; } = new Window();

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        // No view is there to take the touch.
        public virtual bool DispatchTouchEvent(MotionEvent ev)
        {
            return false;
        }

        public void Finish()
        {
            ActivityHost.Finish(this);
        }

        internal void Create(Bundle bundle) => OnCreate(bundle);
        internal void Start() => OnStart();
        internal void Resume() => OnResume();
        internal void Pause() => OnPause();
        internal void Stop() => OnStop();
        internal void Destroy() => OnDestroy();
        internal void NewIntent(Intent intent) => OnNewIntent(intent);
    }

    /// <summary>
    /// Android's part: runs activities through their lifecycle. Launch creates one (OnCreate, OnStart, OnResume) in
    /// the app's data folder; Context.StartActivity lands here (an intent naming an activity class starts it, or
    /// hands it to the running one of a single-task/top activity; every intent is recorded in StartedIntents).
    /// </summary>
    public static class ActivityHost
    {
        private static readonly List<Activity> _running = new List<Activity>();

        /// <summary>The app's data folder (Xamarin.Essentials.FileSystem.AppDataDirectory); set by Launch.</summary>
        public static string DataFolder { get; set; }

        /// <summary>Every intent passed to StartActivity (browser URLs of Custom Tabs included), in order.</summary>
        public static List<Intent> StartedIntents { get; } = new List<Intent>();

        /// <summary>The activities created and not finished, oldest first.</summary>
        public static IReadOnlyList<Activity> Running => _running;

        public static TActivity Launch<TActivity>(string dataFolder, Intent intent = null) where TActivity : Activity, new()
        {
            Directory.CreateDirectory(dataFolder);
            DataFolder = dataFolder;
            return (TActivity)Launch(typeof(TActivity), intent);
        }

        /// <summary>Delivers an intent to a running activity: OnPause, OnNewIntent, OnResume.</summary>
        public static void NewIntent(Activity activity, Intent intent)
        {
            activity.Pause();
            activity.NewIntent(intent);
            activity.Resume();
        }

        /// <summary>The user leaves the app: OnPause, OnStop.</summary>
        public static void Background(Activity activity)
        {
            activity.Pause();
            activity.Stop();
        }

        /// <summary>The user comes back to the app: OnStart, OnResume.</summary>
        public static void Foreground(Activity activity)
        {
            activity.Start();
            activity.Resume();
        }

        internal static void Start(Intent intent)
        {
            StartedIntents.Add(intent);
            if (intent.ActivityType == null)
            {
                return;
            }
            var running = _running.LastOrDefault(a => a.GetType() == intent.ActivityType);
            var mode = intent.ActivityType.GetCustomAttribute<ActivityAttribute>()?.LaunchMode ?? LaunchMode.Multiple;
            if (running != null && (mode != LaunchMode.Multiple || intent.Flags.HasFlag(ActivityFlags.SingleTop)))
            {
                NewIntent(running, intent);
            }
            else
            {
                Launch(intent.ActivityType, intent);
            }
        }

        internal static void Finish(Activity activity)
        {
            if (!_running.Remove(activity))
            {
                return;
            }
            activity.Pause();
            activity.Stop();
            activity.Destroy();
        }

        private static Activity Launch(Type type, Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent ?? new Intent();
            _running.Add(activity);
            activity.Create(null);
            activity.Start();
            activity.Resume();
            return activity;
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}

namespace AndroidX.Browser.CustomTabs
{
    public class CustomTabsIntent : Java.Lang.Object
    {
        private CustomTabsIntent()
        {
        }

        // Opens the page in the browser: the browser is outside the app, so the intent is only recorded (ActivityHost.StartedIntents).
        public void LaunchUrl(Context context, Android.Net.Uri url)
        {
            context.StartActivity(new Intent(Intent.ActionView, url));
        }

        public class Builder : Java.Lang.Object
        {
            public CustomTabsIntent Build()
            {
                return new CustomTabsIntent();
            }
        }
    }
}
