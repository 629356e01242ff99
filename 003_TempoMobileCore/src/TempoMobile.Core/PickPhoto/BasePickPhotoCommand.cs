/*
 * Shared tail of the photo pickers: subclasses obtain a MediaFile and hand it to OnImagenReceived,
 * which validates it, compresses it behind a loading dialog and reports problems through alerts.
 * The image helper is resolved from the bootstrapper container in the constructor. The container
 * must therefore be built before any picker is created, including the two that PickPhotoStrategy
 * creates in its static constructor.
 */
using Acr.UserDialogs;
using Autofac;
using Plugin.Media.Abstractions;
using FenveRix.Bootstrapping;
using FenveRix.Helpers;
using System;
using System.Threading.Tasks;
using TempoMobile.Core.CrashReporting;

namespace TempoMobile.Core.PickPhoto
{
    public abstract class BasePickPhotoCommand : IPickPhoto
    {
        private IImageHelper _imageHelper;

        public abstract Task<MediaFile> GetMediaFile(CameraDevice camera);

        public BasePickPhotoCommand()
        {
            _imageHelper = Bootstrapper.Container.Resolve<IImageHelper>();
        }

        protected IImageHelper ImageHelper { get => _imageHelper; }


        /// <summary>
        /// Returns null when the input is null, fails validation or has a bad image format; it
        /// returns a compressed file otherwise.
        /// </summary>
        protected async Task<MediaFile> OnImagenReceived(MediaFile file)
        {
            MediaFile mediaFile = null;

            if (file != null)
            {
                string errorTextKey = null;
                if (_imageHelper.ValidarImagen(file, out errorTextKey))
                {
                    // Disposing the dialog closes it, also when compression throws; exceptions
                    // other than BadImageFormatException propagate to the caller.
                    using (var progressDialog = UserDialogs.Instance.Loading(TMSettings.Textos.COMPRIMIENDO_IMAGEN, null, null, true, null))
                    {
                        try
                        {
                            mediaFile = await _imageHelper.ObtenerImageSourceComprimido(file);
                        }
                        catch (BadImageFormatException)
                        {
                            AlertConfig alert = new AlertConfig()
                            .SetMessage(TMSettings.Textos.IMAGEN_FORMATO_NO_VALIDO_MSG)
                            .SetOkText(TMSettings.Textos.ACEPTAR)
                            .SetTitle(TMSettings.Textos.IMAGEN_FORMATO_NO_VALIDO_TITLE);

                            UserDialogs.Instance.Alert(alert);
                        }
                    }
                }
                else
                {
                    //Mostramos alerta de fallo
                    string errorText = TMSettings.Textos.GetTextosSettingsValue(errorTextKey);
                    // ValidarImagen supplied a text key that is resolved to the shown message;
                    // Alert is not awaited, so null returns without waiting for the user.
                    AlertConfig alert = new AlertConfig()
                    .SetMessage(errorText)
                    .SetOkText(TMSettings.Textos.ACEPTAR)
                    .SetTitle(TMSettings.Textos.ERROR);

                    UserDialogs.Instance.Alert(alert);
                }
            }

            return mediaFile;
        }

    }
}
