/*
 * Lets the user attach or remove one image from the camera or gallery and shows it as a preview.
 * Picking sets ImagenMediaFile and then ImagenMediaFileThumb to the same file. Each setter raises
 * its own event for subscribers, and the thumb setter rebuilds MarcajeImage, which drives
 * ImageIsVisible. Removing the image sets both properties to null, which raises both events with
 * null and hides the preview.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using FenveRix.Bootstrapping;
using FenveRix.Helpers;
using Plugin.Media.Abstractions;
using TempoMobile.Core.PickPhoto;
using static TempoMobile.Core.TMSettings;
using TempoMobile.ViewModels.Base;
using Xamarin.Forms;

namespace TempoMobile.ViewModels
{
    public class SelectorImagenPageVM : TMBaseViewModel
    {
        MediaFile _mediaFile;
        MediaFile _mediaThumb;

        bool imageIsVisible;
        ImageSource _marcajeImage;
        IPickPhotoStrategy _pickPhotoStrategy;
        private IImageHelper imageHelper;

        public delegate void ImageSelectedEventHandler(object sender, MediaFile e);
        public event ImageSelectedEventHandler OnImageSelected;
        public event ImageSelectedEventHandler OnImageThumbSelected;

        #region "Bindable properties"

        /// <summary>
        /// Setting the preview also updates ImageIsVisible, so null hides it.
        /// </summary>
        public ImageSource MarcajeImage
        {
            get { return _marcajeImage; }
            set
            {
                SetProperty(ref _marcajeImage, value, nameof(MarcajeImage));
                ImageIsVisible = value != null;
            }
        }

        public bool ImageIsVisible
        {
            get { return imageIsVisible; }
            set { SetProperty(ref imageIsVisible, value, nameof(ImageIsVisible)); }
        }

        /// <summary>
        /// The event fires on every assignment, including null when the image is removed.
        /// </summary>
        public MediaFile ImagenMediaFile
        {
            get { return _mediaFile; }
            set
            {
                _mediaFile = value;

                OnImageSelected?.Invoke(this, value);
            }
        }
        /// <summary>
        /// The stream factory calls GetStream lazily, each time the image source is loaded.
        /// </summary>
        public MediaFile ImagenMediaFileThumb
        {
            get { return _mediaThumb; }
            set
            {
                _mediaThumb = value;
                OnImageThumbSelected?.Invoke(this, value);

                if (value != null)
                {
                    MarcajeImage = ImageSource.FromStream(() =>
                    {
                        return value.GetStream();
                    });
                }
                else
                {
                    MarcajeImage = null;
                }
            }
        }

        public ICommand AttachPhotoCommand { get; private set; }

        #endregion

        public SelectorImagenPageVM() : base()
        {
            _pickPhotoStrategy = Bootstrapper.Container.Resolve<IPickPhotoStrategy>();

            imageHelper = Bootstrapper.Container.Resolve<IImageHelper>();

            // Command
            AttachPhotoCommand = new Command(async () => { await PickPhoto(); });
        }

        public override async Task OnAppearingAsync()
        {
            Title = Textos.ADJUNTAR_IMAGEN;

            await base.OnAppearingAsync();
        }

        protected override async Task OnResumeActionsAsync()
        {
            Title = Textos.ADJUNTAR_IMAGEN;
            await base.OnResumeActionsAsync();
        }

        #region "Attach image"

        private void ResetImage()
        {
            ImagenMediaFile = null;
            ImagenMediaFileThumb = null;
        }

        /// <summary>
        /// The remove option is offered only while a file is attached. The result is matched
        /// against the button labels, so cancel or any other text changes nothing.
        /// </summary>
        private async Task PickPhoto()
        {
            string title = Textos.CAMARA_ORIGEN;
            string cancel = Textos.CANCELAR;
            string destruktiv = null;
            string camaraButton = Textos.CAMARA;
            string galeriaButton = Textos.GALERIA;
            string eliminarButton = Textos.ELIMINAR_IMAGEN;

            string result = string.Empty;

            if (ImagenMediaFile != null)
            {
                result = await Acr.UserDialogs.UserDialogs.Instance.ActionSheetAsync(title, cancel, destruktiv,
                    null, camaraButton, galeriaButton, eliminarButton);
            }
            else
            {
                result = await Acr.UserDialogs.UserDialogs.Instance.ActionSheetAsync(title, cancel, destruktiv,
                    null, camaraButton, galeriaButton);
            }

            if (result.Equals(camaraButton) || result.Equals(galeriaButton))
            {
                PickPhotoType type = PickPhotoType.Camara;
                if (result.Equals(galeriaButton))
                {
                    type = PickPhotoType.Galeria;
                }
                // Rear camera for the camera option. A null result, such as a cancelled pick,
                // keeps the current image.
                var file = await _pickPhotoStrategy.GetMediaFile(type, Plugin.Media.Abstractions.CameraDevice.Rear);
                if (file != null)
                {
                    ImagenMediaFile = file;
                    ImagenMediaFileThumb = ImagenMediaFile;
                }
            }
            else if (result.Equals(eliminarButton))
            {
                ResetImage();
            }
        }

        #endregion

    }
}
