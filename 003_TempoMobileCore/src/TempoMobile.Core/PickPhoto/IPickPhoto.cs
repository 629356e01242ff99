/*
 * Gets a media file from the chosen camera device asynchronously.
 */
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace TempoMobile.Core.PickPhoto
{
    public interface IPickPhoto
    {
        Task<MediaFile> GetMediaFile(CameraDevice camera);
    }
}
