// Stand-in for Xamarin.Forms: Forms.Init (no platform to set up: the calling thread becomes Device's main thread) and the platform-configuration interfaces behind Page.On<T>().
namespace Xamarin.Forms
{
	public static class Forms
	{
		/// <summary>
		/// Both arguments are ignored here, while Xamarin.Forms on Android uses the activity to set
		/// up the platform.
		/// </summary>
		public static void Init(object activity, object bundle)
		{
			Device.MainThread = System.Threading.SynchronizationContext.Current;
		}
	}

	public interface IConfigPlatform
	{
	}

	public interface IPlatformElementConfiguration<out TPlatform, out TElement> where TPlatform : IConfigPlatform where TElement : Element
	{
		TElement Element { get; }
	}

	public interface IElementConfiguration<out TElement> where TElement : Element
	{
		IPlatformElementConfiguration<T, TElement> On<T>() where T : IConfigPlatform;
	}

	internal sealed class PlatformElementConfiguration<TPlatform, TElement> : IPlatformElementConfiguration<TPlatform, TElement>
		where TPlatform : IConfigPlatform where TElement : Element
	{
		public PlatformElementConfiguration(TElement element)
		{
			Element = element;
		}

		public TElement Element { get; }
	}
}
