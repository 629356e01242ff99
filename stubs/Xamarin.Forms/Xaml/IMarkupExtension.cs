// Stand-in for Xamarin.Forms.Xaml: IMarkupExtension, implemented by the app's own markup extensions ({i18n:ImageResource ...}).
using System;

namespace Xamarin.Forms.Xaml
{
	public interface IMarkupExtension
	{
		object ProvideValue(IServiceProvider serviceProvider);
	}
}
