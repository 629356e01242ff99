/*
 * Contract for getting a Plugin.Media MediaFile asynchronously, given a PickPhotoType and a
 * CameraDevice.
 */
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace TempoMobile.Core.PickPhoto
{
    public interface IPickPhotoStrategy
    {
        Task<MediaFile> GetMediaFile(PickPhotoType pickPhotoChoise, CameraDevice camera);
    }
}
