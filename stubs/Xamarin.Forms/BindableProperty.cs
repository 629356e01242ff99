// Stand-in for Xamarin.Forms: BindableProperty (both the non-generic Create and the old generic Create<TDeclarer,T>).
using System;
using System.Linq.Expressions;

namespace Xamarin.Forms
{
	public sealed class BindableProperty
	{
		public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
		public delegate bool ValidateValueDelegate<in TPropertyType>(BindableObject bindable, TPropertyType value);
		public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
		public delegate void BindingPropertyChangedDelegate<in TPropertyType>(BindableObject bindable, TPropertyType oldValue, TPropertyType newValue);
		public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
		public delegate void BindingPropertyChangingDelegate<in TPropertyType>(BindableObject bindable, TPropertyType oldValue, TPropertyType newValue);
		public delegate object CoerceValueDelegate(BindableObject bindable, object value);
		public delegate TPropertyType CoerceValueDelegate<TPropertyType>(BindableObject bindable, TPropertyType value);
		public delegate object CreateDefaultValueDelegate(BindableObject bindable);
		public delegate TPropertyType CreateDefaultValueDelegate<in TDeclarer, TPropertyType>(TDeclarer bindable);

		BindableProperty(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode,
			ValidateValueDelegate validateValue, BindingPropertyChangedDelegate propertyChanged, BindingPropertyChangingDelegate propertyChanging,
			CoerceValueDelegate coerceValue, CreateDefaultValueDelegate defaultValueCreator)
		{
			if (propertyName == null)
				throw new ArgumentNullException(nameof(propertyName));
			// The declaringType argument is not kept, whereas Xamarin.Forms exposes it as a public
			// DeclaringType property.
			PropertyName = propertyName;
			ReturnType = returnType;
			DefaultValue = TypeConversion.ConvertTo(defaultValue, returnType);
			DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode;
			ValidateValue = validateValue;
			PropertyChanged = propertyChanged;
			PropertyChanging = propertyChanging;
			CoerceValue = coerceValue;
			DefaultValueCreator = defaultValueCreator;
		}

		public string PropertyName { get; }
		public Type ReturnType { get; }
		/// <summary>
		/// DefaultValue and DefaultBindingMode are public getters in Xamarin.Forms; here they are
		/// internal, so only this assembly can read them.
		/// </summary>
		internal object DefaultValue { get; }
		internal BindingMode DefaultBindingMode { get; }

		internal ValidateValueDelegate ValidateValue { get; }
		internal BindingPropertyChangedDelegate PropertyChanged { get; }
		internal BindingPropertyChangingDelegate PropertyChanging { get; }
		internal CoerceValueDelegate CoerceValue { get; }
		internal CreateDefaultValueDelegate DefaultValueCreator { get; }

		public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
			BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
			BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
			CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
		{
			return new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue,
				propertyChanged, propertyChanging, coerceValue, defaultValueCreator);
		}

		public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
			BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
			BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
			CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
		{
			return Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue,
				propertyChanged, propertyChanging, coerceValue, defaultValueCreator);
		}

		[Obsolete("Create<> (generic) is obsolete as of version 2.1.0 and is no longer supported.")]
		public static BindableProperty Create<TDeclarer, TPropertyType>(Expression<Func<TDeclarer, TPropertyType>> getter,
			TPropertyType defaultValue, BindingMode defaultBindingMode = BindingMode.OneWay,
			ValidateValueDelegate<TPropertyType> validateValue = null, BindingPropertyChangedDelegate<TPropertyType> propertyChanged = null,
			BindingPropertyChangingDelegate<TPropertyType> propertyChanging = null, CoerceValueDelegate<TPropertyType> coerceValue = null,
			CreateDefaultValueDelegate<TDeclarer, TPropertyType> defaultValueCreator = null) where TDeclarer : BindableObject
		{
			var body = getter.Body is UnaryExpression unary ? unary.Operand : getter.Body;
			if (!(body is MemberExpression member))
				throw new ArgumentException("getter must be a MemberExpression", nameof(getter));

			return new BindableProperty(member.Member.Name, typeof(TPropertyType), typeof(TDeclarer), defaultValue, defaultBindingMode,
				validateValue == null ? null : (b, v) => validateValue(b, (TPropertyType)v),
				propertyChanged == null ? null : (b, o, n) => propertyChanged(b, (TPropertyType)o, (TPropertyType)n),
				propertyChanging == null ? null : (b, o, n) => propertyChanging(b, (TPropertyType)o, (TPropertyType)n),
				coerceValue == null ? null : (b, v) => coerceValue(b, (TPropertyType)v),
				defaultValueCreator == null ? null : b => defaultValueCreator((TDeclarer)b));
		}

		public override string ToString() => PropertyName;
	}
}
