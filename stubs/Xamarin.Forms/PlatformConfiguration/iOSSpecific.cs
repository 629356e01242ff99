// Stand-in for Xamarin.Forms.PlatformConfiguration: the iOS platform marker and its Page.UseSafeArea setting (stored, no effect on Android).
namespace Xamarin.Forms.PlatformConfiguration
{
	public sealed class iOS : IConfigPlatform
	{
	}
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
	using FormsElement = Xamarin.Forms.Page;

	public static class Page
	{
		public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.Create("UseSafeArea", typeof(bool), typeof(Page), false);

		public static IPlatformElementConfiguration<iOS, FormsElement> SetUseSafeArea(this IPlatformElementConfiguration<iOS, FormsElement> config, bool value)
		{
			config.Element.SetValue(UseSafeAreaProperty, value);
			return config;
		}
	}
}
