// Stand-in for Xamarin.Forms: DataTemplate (by type or factory, with preset values and bindings) and DataTemplateSelector.
using System;
using System.Collections.Generic;

namespace Xamarin.Forms
{
	public class ElementTemplate
	{
		readonly Func<object> _loadTemplate;

		internal ElementTemplate()
		{
		}

		internal ElementTemplate(Func<object> loadTemplate)
		{
			_loadTemplate = loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate));
		}

		public virtual object CreateContent()
		{
			if (_loadTemplate == null)
				throw new InvalidOperationException("The template has no content");
			return _loadTemplate();
		}
	}

	public class DataTemplate : ElementTemplate
	{
		public DataTemplate()
		{
		}

		/// <summary>
		/// A null type is accepted here and only fails when CreateContent calls
		/// Activator.CreateInstance, whereas Xamarin.Forms throws ArgumentNullException in the
		/// constructor.
		/// </summary>
		public DataTemplate(Type type) : base(() => Activator.CreateInstance(type))
		{
		}

		public DataTemplate(Func<object> loadTemplate) : base(loadTemplate)
		{
		}

		public IDictionary<BindableProperty, BindingBase> Bindings { get; } = new Dictionary<BindableProperty, BindingBase>();

		public IDictionary<BindableProperty, object> Values { get; } = new Dictionary<BindableProperty, object>();

		public void SetBinding(BindableProperty property, BindingBase binding) => Bindings[property] = binding;

		public void SetValue(BindableProperty property, object value) => Values[property] = value;

		public override object CreateContent()
		{
			var content = base.CreateContent();
			if (content is BindableObject bindable)
			{
				foreach (var value in Values)
					bindable.SetValue(value.Key, value.Value);
				foreach (var binding in Bindings)
					bindable.SetBinding(binding.Key, binding.Value);
			}
			return content;
		}
	}

	public abstract class DataTemplateSelector : DataTemplate
	{
		public DataTemplate SelectTemplate(object item, BindableObject container)
		{
			var template = OnSelectTemplate(item, container);
			if (template is DataTemplateSelector)
				throw new NotSupportedException("DataTemplateSelector.OnSelectTemplate must not return another DataTemplateSelector");
			return template;
		}

		protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);

		public override object CreateContent() => throw new NotSupportedException("Call SelectTemplate on a DataTemplateSelector");
	}
}
