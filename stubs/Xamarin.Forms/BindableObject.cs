// Stand-in for Xamarin.Forms: BindableObject, the property store (defaults, callbacks, local/style precedence) and BindingContext.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
	public abstract class BindableObject : INotifyPropertyChanged
	{
		public static readonly BindableProperty BindingContextProperty = BindableProperty.Create("BindingContext", typeof(object), typeof(BindableObject), null,
			propertyChanged: (b, o, n) => b.OnBindingContextChangedInternal());

		class Entry
		{
			public object Value;
			public bool FromStyle; // also true for a created default: anything may replace it
		}

		readonly Dictionary<BindableProperty, Entry> _values = new Dictionary<BindableProperty, Entry>();
		readonly Dictionary<BindableProperty, BindingExpression> _bindings = new Dictionary<BindableProperty, BindingExpression>();
		bool _contextIsInherited = true;
		internal object InheritedContext;

		public event PropertyChangedEventHandler PropertyChanged;
		public event EventHandler BindingContextChanged;

		public object BindingContext
		{
			get { return GetValue(BindingContextProperty); }
			set { SetValue(BindingContextProperty, value); }
		}

		public object GetValue(BindableProperty property)
		{
			if (property == null)
				throw new ArgumentNullException(nameof(property));
			if (_values.TryGetValue(property, out var entry))
				return entry.Value;
			if (property.DefaultValueCreator != null)
			{
				var created = property.DefaultValueCreator(this);
				_values[property] = new Entry { Value = created, FromStyle = true };
				return created;
			}
			return property.DefaultValue;
		}

		public void SetValue(BindableProperty property, object value)
		{
			if (property == BindingContextProperty)
				_contextIsInherited = false;
			if (_bindings.TryGetValue(property, out var binding) && binding.Mode == BindingMode.OneWay)
				RemoveBinding(property);
			SetValueCore(property, value, null, false);
		}

		/// <summary>
		/// ClearValue is public in Xamarin.Forms; this stub makes it internal, so only this
		/// assembly can clear a local value back to the default or created value.
		/// </summary>
		internal void ClearValue(BindableProperty property)
		{
			var old = GetValue(property);
			_values.Remove(property);
			var value = GetValue(property);
			if (!Equals(old, value))
				Changed(property, old, value);
		}

		public void SetBinding(BindableProperty targetProperty, BindingBase binding)
		{
			if (targetProperty == null)
				throw new ArgumentNullException(nameof(targetProperty));
			if (binding == null)
				throw new ArgumentNullException(nameof(binding));
			RemoveBinding(targetProperty);
			var expression = new BindingExpression(this, targetProperty, binding);
			_bindings[targetProperty] = expression;
			expression.Apply();
		}

		// The code calls this unqualified from subclasses (in Xamarin.Forms it is only an extension method).
		// Protected, so that calls on other objects still reach the extension methods (fluent in-tree ones included).
		protected void SetBinding(BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, string stringFormat = null)
		{
			SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
		}

		internal void RemoveBinding(BindableProperty property)
		{
			if (_bindings.TryGetValue(property, out var expression))
			{
				_bindings.Remove(property);
				expression.Unapply();
			}
		}

		internal static void SetInheritedBindingContext(BindableObject bindable, object value)
		{
			bindable.InheritedContext = value;
			foreach (var expression in bindable._bindings.Values)
				if (expression.Property == BindingContextProperty)
				{
					expression.Apply();
					return;
				}
			if (bindable._contextIsInherited)
				bindable.SetValueCore(BindingContextProperty, value, null, false);
		}

		protected virtual void OnBindingContextChanged()
		{
			BindingContextChanged?.Invoke(this, EventArgs.Empty);
		}

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		void OnBindingContextChangedInternal()
		{
			foreach (var expression in new List<BindingExpression>(_bindings.Values))
				if (expression.Property != BindingContextProperty)
					expression.Apply();
			OnBindingContextChanged();
		}

		internal bool IsSetLocally(BindableProperty property)
		{
			return _values.TryGetValue(property, out var entry) && !entry.FromStyle;
		}

		// Style setters: lower precedence than local values; unapplied values go back to the default.
		internal void SetStyleValue(BindableProperty property, object value)
		{
			if (!IsSetLocally(property) && !_bindings.ContainsKey(property))
				SetValueCore(property, value, null, true);
		}

		internal void ClearStyleValue(BindableProperty property)
		{
			if (_values.TryGetValue(property, out var entry) && entry.FromStyle)
				ClearValue(property);
		}

		internal void SetValueCore(BindableProperty property, object value, BindingExpression source, bool fromStyle)
		{
			if (property == null)
				throw new ArgumentNullException(nameof(property));
			value = TypeConversion.ConvertTo(value, property.ReturnType);
			if (property.ValidateValue != null && !property.ValidateValue(this, value))
				throw new ArgumentException($"Value is an invalid value for {property.PropertyName}", nameof(value));
			if (property.CoerceValue != null)
				value = property.CoerceValue(this, value);

			var old = GetValue(property);
			var changed = !Equals(old, value);
			// Only the property's own PropertyChanging callback runs here; this BindableObject has
			// no PropertyChanging event or OnPropertyChanging method, which Xamarin.Forms raises
			// before a change.
			if (changed)
				property.PropertyChanging?.Invoke(this, old, value);
			_values[property] = new Entry { Value = value, FromStyle = fromStyle };
			if (!changed)
				return;

			if (_bindings.TryGetValue(property, out var binding) && binding != source)
				binding.PushToSource(value);
			Changed(property, old, value);
		}

		void Changed(BindableProperty property, object old, object value)
		{
			OnPropertyChanged(property.PropertyName);
			property.PropertyChanged?.Invoke(this, old, value);
		}
	}

	public static class BindableObjectExtensions
	{
		public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, string stringFormat = null)
		{
			self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
		}
	}
}
