// Stand-in for Xamarin.Forms: image sources (file names, embedded resources opened lazily, streams).
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
	public abstract class ImageSource : Element
	{
		public static ImageSource FromFile(string file) => new FileImageSource { File = file };

		// Opened only when read; a missing resource gives a null stream, never an exception.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static ImageSource FromResource(string resource, Assembly sourceAssembly = null)
		{
			sourceAssembly = sourceAssembly ?? Assembly.GetCallingAssembly();
			return new StreamImageSource { Stream = token => Task.FromResult(sourceAssembly.GetManifestResourceStream(resource)) };
		}

		public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = token => Task.Run(stream, token) };

		/// <summary>
		/// Every string becomes a file source here, while Xamarin.Forms turns an absolute non-file
		/// URI into a UriImageSource.
		/// </summary>
		public static implicit operator ImageSource(string source) => FromFile(source);
	}

	public sealed class FileImageSource : ImageSource
	{
		public static readonly BindableProperty FileProperty = BindableProperty.Create(nameof(File), typeof(string), typeof(FileImageSource), null);

		public string File
		{
			get { return (string)GetValue(FileProperty); }
			set { SetValue(FileProperty, value); }
		}

		public static implicit operator FileImageSource(string file) => new FileImageSource { File = file };
	}

	public class StreamImageSource : ImageSource
	{
		public Func<CancellationToken, Task<Stream>> Stream { get; set; }
	}
}
