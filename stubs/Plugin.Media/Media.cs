// Stand-in for Plugin.Media (+ .Abstractions): the camera and the gallery. The photo the user takes or picks is
// the one the driver handed in beforehand (MediaDriver.Photos, in order); a null handed in is the user's cancel (the
// real plugin answers a cancel with null); with none handed in, nobody answered and it throws.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum CameraDevice
    {
        Rear
    }

    public class StoreMediaOptions
    {
    }

    public class StoreCameraMediaOptions : StoreMediaOptions
    {
        public CameraDevice DefaultCamera { get; set; }

        public bool SaveMetaData { get; set; } = true;

        public int CompressionQuality { get; set; } = 100;
    }

    public class PickMediaOptions
    {
        public bool SaveMetaData { get; set; } = true;

        public int CompressionQuality { get; set; } = 100;
    }

    public class MediaFile : IDisposable
    {
        private readonly string _path;
        private Func<Stream> _streamGetter;

        public MediaFile(string path, Func<Stream> streamGetter, Func<Stream> streamGetterForExternalStorage = null, string albumPath = null)
        {
            _path = path;
            _streamGetter = streamGetter;
        }

        public string Path => _path;

        // A new stream each call, as the real MediaFile.
        public Stream GetStream()
        {
            if (_streamGetter == null)
            {
                throw new ObjectDisposedException(nameof(MediaFile));
            }
            return _streamGetter();
        }

        public void Dispose()
        {
            _streamGetter = null;
        }
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<bool> Initialize();
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default(CancellationToken));
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default(CancellationToken));
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();
    }

    /// <summary>The driver's side: the photos the user will take or pick, in order (a null entry: the user cancels).</summary>
    public static class MediaDriver
    {
        public static Queue<MediaFile> Photos { get; } = new Queue<MediaFile>();

        /// <summary>Hands in the image file at this path as the next photo.</summary>
        public static void HandPhoto(string path)
        {
            Photos.Enqueue(new MediaFile(path, () => File.OpenRead(path)));
        }
    }

    internal class MediaImplementation : IMedia
    {
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;

        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default(CancellationToken)) => NextPhoto();

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default(CancellationToken)) => NextPhoto();

        private static Task<MediaFile> NextPhoto()
        {
            if (MediaDriver.Photos.Count == 0)
            {
                throw new InvalidOperationException("The app asked for a photo nobody handed in");
            }
            return Task.FromResult(MediaDriver.Photos.Dequeue());
        }
    }
}
