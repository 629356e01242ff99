// Stand-in for Xamarin.Forms: Device (runs as Android; main-thread calls are posted to the thread Forms.Init ran on, as
// on Android's looper, or run inline before that; timers on a background timer).
using System;
using System.Threading;

namespace Xamarin.Forms
{
	public static class Device
	{
		public const string iOS = "iOS";
		public const string Android = "Android";
		public const string UWP = "UWP";

		/// <summary>
		/// Always Android in this stub, whereas Xamarin.Forms reports the platform the app actually
		/// runs on.
		/// </summary>
		public static string RuntimePlatform => Android;

		[Obsolete("OnPlatform is obsolete as of version 2.3.4. Please use switch(RuntimePlatform) instead.")]
		public static T OnPlatform<T>(T iOS, T Android, T WinPhone) => Android;

		// Sizes in dp as on an Android phone.
		public static double GetNamedSize(NamedSize size, Type targetElementType)
		{
			switch (size)
			{
				case NamedSize.Micro:
					return 10;
				case NamedSize.Default:
				case NamedSize.Small:
					return 14;
				case NamedSize.Large:
					return 22;
				default:
					return 17;
			}
		}

		// The main thread's context, taken by Forms.Init.
		internal static SynchronizationContext MainThread;

		public static void BeginInvokeOnMainThread(Action action)
		{
			if (MainThread == null)
				action();
			else
				MainThread.Post(_ => action(), null);
		}

		static readonly System.Collections.Generic.HashSet<Timer> s_timers = new System.Collections.Generic.HashSet<Timer>();

		// Runs the callback after each interval until it returns false (running timers are kept alive here).
		public static void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			Timer timer = null;
			timer = new Timer(state =>
			{
				if (callback())
				{
					timer.Change(interval, Timeout.InfiniteTimeSpan);
					return;
				}
				lock (s_timers)
					s_timers.Remove(timer);
				timer.Dispose();
			});
			lock (s_timers)
				s_timers.Add(timer);
			timer.Change(interval, Timeout.InfiniteTimeSpan);
		}
	}
}
