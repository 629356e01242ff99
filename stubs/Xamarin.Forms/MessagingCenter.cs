// Stand-in for Xamarin.Forms: MessagingCenter (keyed by message, exact sender type and argument type; callbacks run synchronously on Send).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms
{
	public class MessagingCenter
	{
		sealed class Subscription
		{
			public object Subscriber;
			public object Source;
			/// <summary>
			/// Subscribers and callbacks are held by strong references here, so a subscriber stays
			/// alive until it unsubscribes; Xamarin.Forms keeps them through weak references.
			/// </summary>
			public Action<object, object> Callback;
		}

		static readonly Dictionary<(string, Type, Type), List<Subscription>> s_subscriptions = new Dictionary<(string, Type, Type), List<Subscription>>();

		public static void Send<TSender>(TSender sender, string message) where TSender : class
		{
			Send(message, typeof(TSender), null, sender, null);
		}

		public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
		{
			Send(message, typeof(TSender), typeof(TArgs), sender, args);
		}

		public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
		{
			// A null callback is not rejected here and fails only when a matching message is sent,
			// whereas Xamarin.Forms throws ArgumentNullException at Subscribe.
			Subscribe(message, typeof(TSender), null, subscriber, source, (s, a) => callback((TSender)s));
		}

		public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
		{
			Subscribe(message, typeof(TSender), typeof(TArgs), subscriber, source, (s, a) => callback((TSender)s, (TArgs)a));
		}

		public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
		{
			Unsubscribe(message, typeof(TSender), null, subscriber);
		}

		public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
		{
			Unsubscribe(message, typeof(TSender), typeof(TArgs), subscriber);
		}

		static void Send(string message, Type senderType, Type argsType, object sender, object args)
		{
			if (sender == null)
				throw new ArgumentNullException(nameof(sender));
			List<Subscription> subscriptions;
			lock (s_subscriptions)
			{
				if (!s_subscriptions.TryGetValue((message, senderType, argsType), out var list))
					return;
				subscriptions = list.ToList();
			}
			foreach (var subscription in subscriptions)
				if (subscription.Source == null || subscription.Source == sender)
					subscription.Callback(sender, args);
		}

		static void Subscribe(string message, Type senderType, Type argsType, object subscriber, object source, Action<object, object> callback)
		{
			if (subscriber == null)
				throw new ArgumentNullException(nameof(subscriber));
			lock (s_subscriptions)
			{
				if (!s_subscriptions.TryGetValue((message, senderType, argsType), out var list))
					s_subscriptions[(message, senderType, argsType)] = list = new List<Subscription>();
				list.Add(new Subscription { Subscriber = subscriber, Source = source, Callback = callback });
			}
		}

		static void Unsubscribe(string message, Type senderType, Type argsType, object subscriber)
		{
			lock (s_subscriptions)
				if (s_subscriptions.TryGetValue((message, senderType, argsType), out var list))
					list.RemoveAll(s => s.Subscriber == subscriber);
		}
	}
}
