/*
 * Picks an existing photo from the gallery and passes it through the shared validation and
 * compression. Unsupported picking and a refused storage-read permission both show the
 * gallery-access alert and return null.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Threading.Tasks;
using TempoMobile.Core.Helpers;
using TempoMobile.Core.PermisosDispositivo;

namespace TempoMobile.Core.PickPhoto
{
    public class PickImagenGaleria : BasePickPhotoCommand, IPickPhoto
    {
        public override async Task<MediaFile> GetMediaFile(CameraDevice camera)
        {

            await CrossMedia.Current.Initialize();

            MediaFile mediaFile = null;

            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(TMSettings.Textos.GALERIA_ACCESO_NO_PERMITIDO);   
            }
            else if (await DevicePermissionsManager.GrantPermissionsAsync<SMPermisoLectura>())
            {
                MediaFile file = null;
                // Any exception from the picker is swallowed and leaves file null, so a cancelled
                // or failed pick returns null without an alert.
                try
                {
                    // Same quality 80 and metadata-off options as the camera picker.
                    file = await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions
                    {
                      CompressionQuality = 80,
                      SaveMetaData = false
                    });
                }
                catch (Exception)
                {
                    //Cancelado
                }
           
                if (file == null)
                    return null;

                mediaFile = await OnImagenReceived(file);
            }
            else
            {
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(TMSettings.Textos.GALERIA_ACCESO_NO_PERMITIDO);
            }

            return mediaFile;
        }
    }
}
