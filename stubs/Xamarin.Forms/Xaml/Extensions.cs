// Stand-in for Xamarin.Forms.Xaml: Extensions.LoadFromXaml, which the generated InitializeComponent calls, and the run-time
// XAML loader behind it: finds the embedded .xaml of the x:Class and builds its tree onto the instance.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
	public static class Extensions
	{
		static readonly ConcurrentDictionary<Type, XElement> _xamls = new ConcurrentDictionary<Type, XElement>();

		/// <summary>
		/// The .xaml is found by scanning each embedded resource ending in .xaml for a root whose
		/// x:Class equals the calling type's full name, and the parsed tree is cached per type;
		/// Xamarin.Forms looks the resource up through the assembly's XamlResourceId attributes
		/// instead.
		/// </summary>
		public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType) where TXaml : BindableObject
		{
			var scope = new NameScope();
			NameScope.SetNameScope(view, scope);
			new XamlLoader(view, scope, new List<object>()).Apply(view, _xamls.GetOrAdd(callingType, FindXaml));
			return view;
		}

		// The embedded .xaml whose x:Class is the calling type; the assemblies it names are loaded for the clr-namespace: look-ups.
		static XElement FindXaml(Type callingType)
		{
			var assembly = callingType.Assembly;
			foreach (var reference in assembly.GetReferencedAssemblies())
				Assembly.Load(reference);
			foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml")))
			{
				using (var stream = assembly.GetManifestResourceStream(name))
				{
					var root = XDocument.Load(stream).Root;
					if ((string)root.Attribute(XamlLoader.X + "Class") == callingType.FullName)
						return root;
				}
			}
			throw new InvalidOperationException("No embedded .xaml has x:Class " + callingType.FullName);
		}
	}

	// Builds one .xaml (or one DataTemplate of it) as Xamarin.Forms' XAML loader does.
	class XamlLoader
	{
		internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
		static readonly XNamespace Forms = "http://xamarin.com/schemas/2014/forms";
		static readonly ConcurrentDictionary<string, Type> _types = new ConcurrentDictionary<string, Type>();

		readonly object _root;
		readonly NameScope _scope;
		readonly List<object> _parents;

		internal XamlLoader(object root, NameScope scope, List<object> parents)
		{
			_root = root;
			_scope = scope;
			_parents = parents;
		}

		#region Elements

		internal void Apply(object obj, XElement e)
		{
			_parents.Add(obj);
			var name = (string)e.Attribute(X + "Name");
			if (name != null)
				_scope.RegisterName(name, obj);
			foreach (var a in e.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.Namespace != X && a.Name.LocalName != "TargetType"))
				SetAttribute(obj, e, a);
			foreach (var child in e.Elements().Where(c => c.Name.Namespace != X))
			{
				var dot = child.Name.LocalName.IndexOf('.');
				if (obj is ResourceDictionary resources)
					resources.Add((string)child.Attribute(X + "Key"), Create(child));
				else if (dot > 0)
					foreach (var item in child.Elements())
						SetContent(obj, child.Name.LocalName.Substring(dot + 1), Create(item));
				else
					SetContent(obj, obj.GetType().GetCustomAttribute<ContentPropertyAttribute>(true).Name, Create(child));
			}
			_parents.RemoveAt(_parents.Count - 1);
		}

		object Create(XElement e)
		{
			// Of the x: primitive types only x:Double is built here; Xamarin.Forms also accepts
			// x:String, x:Int32, x:Boolean and the like, which here find no type and make
			// ResolveType throw TypeLoadException.
			if (e.Name == X + "Double")
				return Double(e.Value);
			if (e.Name == Forms + "DataTemplate")
			{
				var snapshot = _parents.ToList();
				return new DataTemplate(() => new XamlLoader(_root, new NameScope(), snapshot.ToList()).CreateContent(e.Elements().Single()));
			}
			var type = ResolveType(e.Name);
			var args = e.Element(X + "Arguments")?.Elements().Select(Create).ToArray();
			var factory = (string)e.Attribute(X + "FactoryMethod");
			var targetType = (string)e.Attribute("TargetType");
			object obj;
			if (factory != null)
				obj = type.GetMethods().First(m => m.Name == factory && m.IsStatic && m.GetParameters().Length == args.Length).Invoke(null, args);
			else if (args != null)
				obj = type.GetConstructors().First(c => c.GetParameters().Length == args.Length).Invoke(args);
			else if (targetType != null)
				obj = Activator.CreateInstance(type, ResolveType(Qualify(e, targetType)));
			else if (!e.HasElements && e.Value.Trim().Length > 0)
				return Convert(e.Value, type, type);
			else
				obj = Activator.CreateInstance(type);
			Apply(obj, e);
			return obj;
		}

		// Template content gets its own name scope (unless its own .xaml gave it one).
		object CreateContent(XElement e)
		{
			var content = (BindableObject)Create(e);
			if (NameScope.GetNameScope(content) == null)
				NameScope.SetNameScope(content, _scope);
			return content;
		}

		// Property element or content property: a value of the property's type is set, anything else is added to the collection it holds.
		void SetContent(object obj, string name, object value)
		{
			var property = Property(obj.GetType(), name);
			if (property.PropertyType.IsInstanceOfType(value))
				SetValue(obj, obj.GetType(), name, value);
			else
			{
				var collection = property.GetValue(obj);
				collection.GetType().GetInterfaces().First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>))
					.GetMethod("Add").Invoke(collection, new[] { value });
			}
		}

		#endregion

		#region Attributes

		// Property, attached property (Owner.Name) or event handler (a method of the x:Class instance, private too).
		void SetAttribute(object obj, XElement e, XAttribute a)
		{
			var name = a.Name.LocalName;
			var dot = name.IndexOf('.');
			var owner = dot > 0 ? ResolveType((a.Name.Namespace == XNamespace.None ? Forms : a.Name.Namespace) + name.Substring(0, dot)) : obj.GetType();
			name = name.Substring(dot + 1);
			var handler = owner.GetEvent(name);
			if (handler != null)
				handler.AddEventHandler(obj, Delegate.CreateDelegate(handler.EventHandlerType, _root,
					_root.GetType().GetMethod(a.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)));
			else
				SetValue(obj, owner, name, a.Value.StartsWith("{") ? ProvideValue(e, a.Value) : a.Value);
		}

		void SetValue(object target, Type owner, string name, object value)
		{
			var bindable = Bindable(owner, name);
			var property = bindable == null ? Property(owner, name) : null;
			var type = target is Setter setter && name == "Value" ? setter.Property.ReturnType : bindable?.ReturnType ?? property.PropertyType;
			var element = target is Setter ? TargetType() : target.GetType();
			if (bindable != null && value is BindingBase binding)
				((BindableObject)target).SetBinding(bindable, binding);
			else if (bindable != null)
				((BindableObject)target).SetValue(bindable, Convert(value, type, element));
			else
				property.SetValue(target, Convert(value, type, element));
		}

		// Attribute text to the property's type: colours, thicknesses, grid lengths, layout options, named font sizes, enums, numbers, images.
		object Convert(object value, Type type, Type element)
		{
			if (!(value is string s) || type == typeof(string) || type == typeof(object))
				return value;
			s = s.Trim();
			if (type == typeof(BindableProperty))
				return Bindable(TargetType(), s);
			if (type.IsEnum)
				return Enum.Parse(type, s, true);
			if (type == typeof(Color) && s.StartsWith("#"))
				return Color.FromHex(s);
			if (type == typeof(GridLength) && s.EndsWith("*"))
				return new GridLength(s == "*" ? 1 : Double(s.TrimEnd('*')), GridUnitType.Star);
			if (type == typeof(double) && Enum.IsDefined(typeof(NamedSize), s))
				return Device.GetNamedSize((NamedSize)Enum.Parse(typeof(NamedSize), s), element);
			var named = type.GetField(s, BindingFlags.Public | BindingFlags.Static)?.GetValue(null) ?? type.GetProperty(s, BindingFlags.Public | BindingFlags.Static)?.GetValue(null);
			if (named != null)
				return named;
			var implicitFromString = type.GetMethod("op_Implicit", new[] { typeof(string) });
			if (implicitFromString != null)
				return implicitFromString.Invoke(null, new object[] { s });
			if (type.IsPrimitive)
				return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
			// Other text is split on commas into doubles for a constructor, so "10,5" gives new
			// Thickness(10, 5); a TypeConverter declared on the type is never consulted, unlike
			// Xamarin.Forms.
			return Activator.CreateInstance(type, s.Split(',').Select(v => (object)Double(v)).ToArray());
		}

		#endregion

		#region Markup extensions

		// {Name positional, Key=Value, ...}, values possibly nested {...}.
		object ProvideValue(XElement e, string text)
		{
			var inner = text.Trim().Substring(1, text.Trim().Length - 2).Trim();
			var space = inner.IndexOf(' ');
			var extension = Qualify(e, space < 0 ? inner : inner.Substring(0, space));
			var args = new Dictionary<string, object>();
			string positional = null;
			foreach (var part in SplitArguments(space < 0 ? "" : inner.Substring(space + 1)))
			{
				var eq = part.IndexOf('=');
				var brace = part.IndexOf('{');
				if (eq > 0 && (brace < 0 || eq < brace))
				{
					var value = part.Substring(eq + 1).Trim();
					args[part.Substring(0, eq).Trim()] = value.StartsWith("{") ? ProvideValue(e, value) : value;
				}
				else
					positional = part.Trim();
			}
			object Arg(string key) => args.TryGetValue(key, out var v) ? v : null;

			if (extension == X + "Static")
			{
				var dot = positional.LastIndexOf('.');
				var type = ResolveType(Qualify(e, positional.Substring(0, dot)));
				var member = positional.Substring(dot + 1);
				return type.GetField(member)?.GetValue(null) ?? type.GetProperty(member).GetValue(null);
			}
			if (extension == X + "Reference")
				return _scope.FindByName(positional);
			switch (extension.LocalName)
			{
				case "Binding":
					// StringFormat is always null here, and FallbackValue, TargetNullValue and
					// similar settings are parsed but ignored, unlike Xamarin.Forms' Binding
					// extension.
					return new Binding((string)Arg("Path") ?? positional, Arg("Mode") == null ? BindingMode.Default : (BindingMode)Enum.Parse(typeof(BindingMode), (string)Arg("Mode")),
						(IValueConverter)Arg("Converter"), Arg("ConverterParameter"), null, Arg("Source"));
				case "StaticResource":
					return FindResource(positional);
				case "AppThemeBinding":
					// The value is picked once, from the theme at load time, whereas
					// Xamarin.Forms' AppThemeBinding stays a binding and switches when the
					// requested theme changes.
					var theme = Application.Current?.RequestedTheme;
					return theme == OSAppTheme.Dark && args.ContainsKey("Dark") ? args["Dark"]
						: theme == OSAppTheme.Light && args.ContainsKey("Light") ? args["Light"] : args["Default"];
				case "ConstraintExpression":
					var constant = Arg("Constant") == null ? 0 : Double(Arg("Constant"));
					// Any Type other than Constant is handled as RelativeToParent, so
					// RelativeToView with ElementName is not supported as in Xamarin.Forms;
					// Factor=0.5, Property=Width gives half the parent's width.
					if ((string)Arg("Type") == "Constant")
						return Constraint.Constant(constant);
					var factor = Arg("Factor") == null ? 1 : Double(Arg("Factor"));
					var measure = typeof(VisualElement).GetProperty((string)Arg("Property"));
					return Constraint.RelativeToParent(parent => factor * (double)measure.GetValue(parent) + constant);
			}
			var markup = FindType(extension.Namespace + (extension.LocalName + "Extension")) ?? ResolveType(extension);
			var instance = Activator.CreateInstance(markup);
			if (positional != null)
				args[markup.GetCustomAttribute<ContentPropertyAttribute>(true).Name] = positional;
			foreach (var arg in args)
				SetValue(instance, markup, arg.Key, arg.Value);
			// The extension gets a null service provider, whereas Xamarin.Forms passes one
			// carrying the target object, property and name scope.
			return ((IMarkupExtension)instance).ProvideValue(null);
		}

		static IEnumerable<string> SplitArguments(string s)
		{
			int depth = 0, start = 0;
			for (var i = 0; i < s.Length; i++)
			{
				if (s[i] == '{')
					depth++;
				else if (s[i] == '}')
					depth--;
				else if (s[i] == ',' && depth == 0)
				{
					yield return s.Substring(start, i - start);
					start = i + 1;
				}
			}
			if (s.Trim().Length > 0)
				yield return s.Substring(start);
		}

		// StaticResource: XAML ancestors (resources declared earlier in the file), the root's parents, then the application.
		object FindResource(string key)
		{
			var chain = Enumerable.Reverse(_parents).ToList();
			for (var element = (_root as Element)?.Parent; element != null; element = element.Parent)
				chain.Add(element);
			chain.Add(Application.Current);
			foreach (var o in chain)
			{
				var resources = o as ResourceDictionary ?? (o as VisualElement)?.Resources ?? (o as Application)?.Resources;
				if (resources != null && resources.TryGetValue(key, out var value))
					return value;
			}
			// A missing key throws KeyNotFoundException here; Xamarin.Forms raises a
			// XamlParseException.
			throw new KeyNotFoundException("StaticResource not found for key " + key);
		}

		#endregion

		#region Types

		// Forms namespace -> Xamarin.Forms.Name; clr-namespace:NS;assembly=A -> NS.Name in any loaded assembly (assembly= ignored).
		static Type FindType(XName name)
		{
			var ns = name.Namespace == Forms ? "Xamarin.Forms" : name.NamespaceName.Substring("clr-namespace:".Length).Split(';')[0];
			return _types.GetOrAdd(ns + "." + name.LocalName, full =>
				AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(full)).FirstOrDefault(t => t != null));
		}

		static Type ResolveType(XName name) => FindType(name) ?? throw new TypeLoadException("XAML type not found: " + name);

		static XName Qualify(XElement e, string prefixed)
		{
			var colon = prefixed.IndexOf(':');
			return colon < 0 ? e.GetDefaultNamespace() + prefixed : e.GetNamespaceOfPrefix(prefixed.Substring(0, colon)) + prefixed.Substring(colon + 1);
		}

		Type TargetType()
		{
			var owner = _parents.Last(p => p is Style || p is DataTrigger);
			return (owner as Style)?.TargetType ?? ((DataTrigger)owner).TargetType;
		}

		static BindableProperty Bindable(Type owner, string name) =>
			owner.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) as BindableProperty;

		static PropertyInfo Property(Type type, string name)
		{
			for (; type != null; type = type.BaseType)
			{
				var property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (property != null)
					return property;
			}
			throw new MissingMemberException("XAML property not found: " + name);
		}

		static double Double(object text) => double.Parse((string)text, CultureInfo.InvariantCulture);

		#endregion
	}
}
