// Stand-in for Xamarin.Forms.Xaml: XamlCompilationAttribute and XamlCompilationOptions (here every .xaml is loaded at run time).
using System;

namespace Xamarin.Forms.Xaml
{
	public enum XamlCompilationOptions
	{
		Compile = 2
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class XamlCompilationAttribute : Attribute
	{
		public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions)
		{
		}
	}
}
