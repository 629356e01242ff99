// Stand-in for Xamarin.Android (Mono.Android): Android.App (Activity and its attributes), and the host that runs
// an activity's lifecycle as Android does, on Android's main thread (ActivityHost: the driver's way to start the app).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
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
    /// All of it runs on Android's main thread (the looper), whose SynchronizationContext the app's awaits come back to.
    /// </summary>
    public static class ActivityHost
    {
        private static readonly List<Activity> _running = new List<Activity>();
        private static readonly MainLooper _mainThread = new MainLooper();

        /// <summary>What the app threw on the main thread and nobody caught (on a phone, the app would have closed).</summary>
        public static List<Exception> UnhandledExceptions => _mainThread.Errors;

        /// <summary>Runs the driver's action (a tap, a typed value) on Android's main thread and waits for it.</summary>
        public static void RunOnMainThread(Action action) => _mainThread.Send(_ => action(), null);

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
            TActivity activity = null;
            RunOnMainThread(() => activity = (TActivity)Launch(typeof(TActivity), intent));
            return activity;
        }

        /// <summary>Delivers an intent to a running activity: OnPause, OnNewIntent, OnResume.</summary>
        public static void NewIntent(Activity activity, Intent intent) => RunOnMainThread(() =>
        {
            activity.Pause();
            activity.NewIntent(intent);
            activity.Resume();
        });

        /// <summary>The user leaves the app: OnPause, OnStop.</summary>
        public static void Background(Activity activity) => RunOnMainThread(() =>
        {
            activity.Pause();
            activity.Stop();
        });

        /// <summary>The user comes back to the app: OnStart, OnResume.</summary>
        public static void Foreground(Activity activity) => RunOnMainThread(() =>
        {
            activity.Start();
            activity.Resume();
        });

        internal static void Start(Intent intent) => RunOnMainThread(() =>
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
        });

        internal static void Finish(Activity activity) => RunOnMainThread(() =>
        {
            if (!_running.Remove(activity))
            {
                return;
            }
            activity.Pause();
            activity.Stop();
            activity.Destroy();
        });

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

        // Android's main thread: runs what is posted to it, one at a time, with itself as the SynchronizationContext.
        private class MainLooper : SynchronizationContext
        {
            private readonly BlockingCollection<(SendOrPostCallback, object)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
            private readonly Thread _thread;

            public List<Exception> Errors { get; } = new List<Exception>();

            public MainLooper()
            {
                _thread = new Thread(() =>
                {
                    SetSynchronizationContext(this);
                    foreach (var (callback, state) in _queue.GetConsumingEnumerable())
                    {
                        try
                        {
                            callback(state);
                        }
                        catch (Exception e)
                        {
                            lock (Errors) Errors.Add(e);
                        }
                    }
                }) { IsBackground = true, Name = "main" };
                _thread.Start();
            }

            public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == _thread)
                {
                    d(state);
                    return;
                }
                Exception error = null;
                using (var done = new ManualResetEventSlim())
                {
                    Post(_ =>
                    {
                        try { d(state); }
                        catch (Exception e) { error = e; }
                        finally { done.Set(); }
                    }, null);
                    done.Wait();
                }
                if (error != null)
                {
                    ExceptionDispatchInfo.Capture(error).Throw();
                }
            }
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
