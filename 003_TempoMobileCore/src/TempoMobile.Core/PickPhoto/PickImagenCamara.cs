/*
 * Takes a photo with the device camera and passes it through the shared validation and
 * compression. Missing camera support and a refused combined camera-and-storage permission both
 * show the same unavailable-camera alert and yield null.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Threading.Tasks;
using TempoMobile.Core.Helpers;
using TempoMobile.Core.PermisosDispositivo;

namespace TempoMobile.Core.PickPhoto
{
    public class PickImagenCamara : BasePickPhotoCommand, IPickPhoto
    {
        public override async Task<MediaFile> GetMediaFile(CameraDevice camera)
        {

            // Initialized first so the availability flags below reflect the device.
            await CrossMedia.Current.Initialize();

            MediaFile mediaFile = null;

            CameraDevice defaultCamera = camera;
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(TMSettings.Textos.CAMARA_NO_DISPONIBLE);
            }
            else if (await DevicePermissionsManager.GrantPermissionsAsync<SMPermisoPickImageCamera>())
            {
                
                // The media plugin applies quality 80 and drops metadata; a null result, as when
                // no photo is taken, returns null with no alert.
                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    DefaultCamera = defaultCamera,
                    CompressionQuality = 80,
                    SaveMetaData = false
                });

                if (file == null)
                {
                    return null;
                }

                mediaFile = await OnImagenReceived(file);
            }
            else
            {
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(TMSettings.Textos.CAMARA_NO_DISPONIBLE);
            }

            return mediaFile;
        }
    }
}
