// Stand-in for Xamarin.Forms: Binding, BindingBase, IValueConverter and the binding engine (paths, modes, converters, INotifyPropertyChanged both ways).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
	public enum BindingMode
	{
		Default,
		TwoWay,
		OneWay,
		OneWayToSource,
		OneTime
	}

	public interface IValueConverter
	{
		object Convert(object value, Type targetType, object parameter, CultureInfo culture);
		object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
	}

	public abstract class BindingBase
	{
		public BindingMode Mode { get; set; }
		public string StringFormat { get; set; }
	}

	public sealed class Binding : BindingBase
	{
		public Binding()
		{
		}

		public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null)
		{
			Path = path;
			Mode = mode;
			Converter = converter;
			ConverterParameter = converterParameter;
			StringFormat = stringFormat;
			Source = source;
		}

		public string Path { get; set; }
		public IValueConverter Converter { get; set; }
		public object ConverterParameter { get; set; }
		public object Source { get; set; }
	}

	// One applied binding: follows the source path (re-reading it on PropertyChanged) and writes target changes back.
	internal sealed class BindingExpression
	{
		readonly BindableObject _target;
		readonly Binding _binding;
		readonly List<(INotifyPropertyChanged Source, PropertyChangedEventHandler Handler)> _subscriptions = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
		object _leafObject;
		PropertyInfo _leafProperty;

		public BindingExpression(BindableObject target, BindableProperty property, BindingBase binding)
		{
			_target = target;
			Property = property;
			// Only Binding is accepted; any other BindingBase subclass throws
			// NotSupportedException here, whereas Xamarin.Forms also applies others such as
			// TemplateBinding.
			_binding = binding as Binding ?? throw new NotSupportedException(binding.GetType().Name);
			Mode = binding.Mode == BindingMode.Default ? property.DefaultBindingMode : binding.Mode;
		}

		public BindableProperty Property { get; }
		public BindingMode Mode { get; }

		object Source => _binding.Source ?? (Property == BindableObject.BindingContextProperty ? _target.InheritedContext : _target.BindingContext);

		public void Apply()
		{
			Unapply();
			var found = Resolve(out var value);
			if (Mode == BindingMode.OneWayToSource)
			{
				PushToSource(_target.GetValue(Property));
				return;
			}
			if (!found)
				value = Property.DefaultValue;
			else
			{
				if (_binding.Converter != null)
					value = _binding.Converter.Convert(value, Property.ReturnType, _binding.ConverterParameter, CultureInfo.CurrentUICulture);
				if (_binding.StringFormat != null)
					value = string.Format(_binding.StringFormat, value);
			}
			if (TypeConversion.TryConvert(value, Property.ReturnType, out var converted))
				_target.SetValueCore(Property, converted, this, false);
		}

		public void Unapply()
		{
			foreach (var (source, handler) in _subscriptions)
				source.PropertyChanged -= handler;
			_subscriptions.Clear();
			_leafObject = null;
			_leafProperty = null;
		}

		public void PushToSource(object value)
		{
			if (Mode != BindingMode.TwoWay && Mode != BindingMode.OneWayToSource)
				return;
			if (_leafObject == null || _leafProperty == null || !_leafProperty.CanWrite)
				return;
			if (_binding.Converter != null)
				value = _binding.Converter.ConvertBack(value, _leafProperty.PropertyType, _binding.ConverterParameter, CultureInfo.CurrentUICulture);
			if (TypeConversion.TryConvert(value, _leafProperty.PropertyType, out var converted))
				_leafProperty.SetValue(_leafObject, converted);
		}

		bool Resolve(out object value)
		{
			value = Source;
			var path = (_binding.Path ?? ".").Trim();
			if (path == "." || path.Length == 0)
				return value != null || _binding.Source != null;

			// Paths are split on dots alone and FindProperty skips indexed properties, so an
			// indexer step such as Items[0] is not found and the target gets the default value,
			// unlike Xamarin.Forms, which resolves indexer paths.
			var parts = path.Split('.');
			for (int i = 0; i < parts.Length; i++)
			{
				if (value == null)
					return false;
				var part = parts[i].Trim();
				if (Mode != BindingMode.OneTime && value is INotifyPropertyChanged notifier)
				{
					PropertyChangedEventHandler handler = (s, e) =>
					{
						if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == part)
							Apply();
					};
					notifier.PropertyChanged += handler;
					_subscriptions.Add((notifier, handler));
				}
				var property = FindProperty(value.GetType(), part);
				if (property == null)
					return false;
				if (i == parts.Length - 1)
				{
					_leafObject = value;
					_leafProperty = property;
				}
				value = property.GetValue(value);
			}
			return true;
		}

		static PropertyInfo FindProperty(Type type, string name)
		{
			for (var t = type; t != null; t = t.BaseType)
			{
				var property = t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
					.FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
				if (property != null)
					return property;
			}
			foreach (var iface in type.GetInterfaces())
			{
				var property = iface.GetProperty(name);
				if (property != null)
					return property;
			}
			return null;
		}
	}

	internal static class TypeConversion
	{
		public static object ConvertTo(object value, Type type)
		{
			if (!TryConvert(value, type, out var converted))
				throw new ArgumentException($"Value {value} can not be converted to {type}");
			return converted;
		}

		public static bool TryConvert(object value, Type type, out object result)
		{
			result = value;
			if (value == null)
			{
				if (type.IsValueType && Nullable.GetUnderlyingType(type) == null)
					result = Activator.CreateInstance(type);
				return true;
			}
			if (type.IsInstanceOfType(value))
				return true;
			type = Nullable.GetUnderlyingType(type) ?? type;
			try
			{
				if (type.IsEnum)
				{
					result = value is string text ? Enum.Parse(type, text, true) : Enum.ToObject(type, value);
					return true;
				}
				var implicitOperator = FindImplicit(type, value.GetType(), type) ?? FindImplicit(value.GetType(), value.GetType(), type);
				if (implicitOperator != null)
				{
					result = implicitOperator.Invoke(null, new[] { value });
					return true;
				}
				if (type == typeof(string))
				{
					result = System.Convert.ToString(value, CultureInfo.InvariantCulture);
					return true;
				}
				if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
				{
					result = System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
					return true;
				}
			}
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
			{
			}
			result = null;
			return false;
		}

		static MethodInfo FindImplicit(Type declaring, Type from, Type to)
		{
			return declaring.GetMethods(BindingFlags.Public | BindingFlags.Static)
				.FirstOrDefault(m => m.Name == "op_Implicit" && to.IsAssignableFrom(m.ReturnType) && m.GetParameters()[0].ParameterType.IsAssignableFrom(from));
		}
	}
}
