// Stand-in for Xamarin.Forms.Internals: PreserveAttribute (linker hint, nothing to do), EnumerableExtensions.ForEach and name scopes (x:Name lookups).
using System;
using System.Collections.Generic;

namespace Xamarin.Forms.Internals
{
	[AttributeUsage(AttributeTargets.All)]
	public sealed class PreserveAttribute : Attribute
	{
		public bool AllMembers;
		public bool Conditional;
	}

	public static class EnumerableExtensions
	{
		public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
		{
			foreach (var item in enumeration)
				action(item);
		}
	}

	public interface INameScope
	{
		object FindByName(string name);
		void RegisterName(string name, object scopedElement);
	}

	public class NameScope : INameScope
	{
		internal static readonly BindableProperty NameScopeProperty = BindableProperty.Create("NameScope", typeof(INameScope), typeof(NameScope), null);

		readonly Dictionary<string, object> _names = new Dictionary<string, object>();

		public object FindByName(string name) => _names.TryGetValue(name, out var element) ? element : null;

		public void RegisterName(string name, object scopedElement)
		{
			if (_names.ContainsKey(name))
				throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope", nameof(name));
			_names[name] = scopedElement;
		}

		public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);

		public static void SetNameScope(BindableObject bindable, INameScope value) => bindable.SetValue(NameScopeProperty, value);
	}
}

namespace Xamarin.Forms
{
	using Xamarin.Forms.Internals;

	public static class NameScopeExtensions
	{
		// Looks the name up in the nearest name scope, walking up the parents.
		public static T FindByName<T>(this Element element, string name)
		{
			for (var current = element; current != null; current = current.Parent)
			{
				var scope = NameScope.GetNameScope(current);
				if (scope != null)
					return (T)scope.FindByName(name);
			}
			// When neither the element nor any parent has a scope, this returns default(T), while
			// Xamarin.Forms throws InvalidOperationException.
			return default(T);
		}
	}
}
