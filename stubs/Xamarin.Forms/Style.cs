// Stand-in for Xamarin.Forms: Style, Setter, DataTrigger and ResourceDictionary.
using System;
using System.Collections.Generic;

namespace Xamarin.Forms
{
	/// <summary>
	/// Here a plain Dictionary: the ResourceDictionary of Xamarin.Forms also has MergedDictionaries
	/// and Source, which this stub lacks.
	/// </summary>
	public class ResourceDictionary : Dictionary<string, object>
	{
	}

	public sealed class Setter
	{
		public BindableProperty Property { get; set; }
		public object Value { get; set; }
	}

	/// <summary>
	/// Unlike the Style of Xamarin.Forms, this one has no BasedOn, ApplyToDerivedTypes or Class, so
	/// no style takes setters or triggers from another.
	/// </summary>
	[ContentProperty("Setters")]
	public sealed class Style
	{
		public Style(Type targetType)
		{
			TargetType = targetType ?? throw new ArgumentNullException(nameof(targetType));
		}

		public Type TargetType { get; }
		public IList<Setter> Setters { get; } = new List<Setter>();
		public IList<TriggerBase> Triggers { get; } = new List<TriggerBase>();

		internal void Apply(BindableObject bindable)
		{
			foreach (var setter in Setters)
				bindable.SetStyleValue(setter.Property, setter.Value);
			foreach (var trigger in Triggers)
				trigger.Attach(bindable);
		}

		internal void Unapply(BindableObject bindable)
		{
			foreach (var trigger in Triggers)
				trigger.Detach(bindable);
			foreach (var setter in Setters)
				bindable.ClearStyleValue(setter.Property);
		}
	}

	public abstract class TriggerBase : BindableObject
	{
		internal TriggerBase(Type targetType)
		{
			TargetType = targetType ?? throw new ArgumentNullException(nameof(targetType));
		}

		public Type TargetType { get; }

		internal abstract void Attach(BindableObject bindable);
		internal abstract void Detach(BindableObject bindable);
	}

	// Applies its setters while the bound value equals Value (a string Value is converted to the bound value's type first).
	[ContentProperty("Setters")]
	public sealed class DataTrigger : TriggerBase
	{
		sealed class Listener : BindableObject
		{
			public static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(object), typeof(Listener), null,
				propertyChanged: (b, o, n) => ((Listener)b).Changed?.Invoke(n));

			public Action<object> Changed;
			public EventHandler ContextChanged;
			public Dictionary<BindableProperty, object> Previous;
		}

		readonly Dictionary<BindableObject, Listener> _listeners = new Dictionary<BindableObject, Listener>();

		/// <summary>
		/// The DataTrigger of Xamarin.Forms also runs EnterActions and ExitActions; this one
		/// applies only its Setters.
		/// </summary>
		public DataTrigger(Type targetType) : base(targetType)
		{
		}

		public BindingBase Binding { get; set; }
		public object Value { get; set; }
		public IList<Setter> Setters { get; } = new List<Setter>();

		internal override void Attach(BindableObject bindable)
		{
			var listener = new Listener { BindingContext = bindable.BindingContext };
			listener.Changed = value => Evaluate(bindable, listener, value);
			listener.ContextChanged = (s, e) => listener.BindingContext = bindable.BindingContext;
			bindable.BindingContextChanged += listener.ContextChanged;
			_listeners[bindable] = listener;
			listener.SetBinding(Listener.ValueProperty, Binding);
			Evaluate(bindable, listener, listener.GetValue(Listener.ValueProperty));
		}

		internal override void Detach(BindableObject bindable)
		{
			if (!_listeners.TryGetValue(bindable, out var listener))
				return;
			_listeners.Remove(bindable);
			bindable.BindingContextChanged -= listener.ContextChanged;
			listener.RemoveBinding(Listener.ValueProperty);
			Evaluate(bindable, listener, null, false);
		}

		void Evaluate(BindableObject bindable, Listener listener, object value, bool attached = true)
		{
			var expected = Value;
			if (value != null && expected is string text && !(value is string))
				TypeConversion.TryConvert(text, value.GetType(), out expected);
			var matches = attached && Equals(value, expected);
			if (matches && listener.Previous == null)
			{
				listener.Previous = new Dictionary<BindableProperty, object>();
				foreach (var setter in Setters)
				{
					listener.Previous[setter.Property] = bindable.GetValue(setter.Property);
					bindable.SetValueCore(setter.Property, setter.Value, null, !bindable.IsSetLocally(setter.Property));
				}
			}
			else if (!matches && listener.Previous != null)
			{
				foreach (var previous in listener.Previous)
					bindable.SetValueCore(previous.Key, previous.Value, null, !bindable.IsSetLocally(previous.Key));
				listener.Previous = null;
			}
		}
	}
}
