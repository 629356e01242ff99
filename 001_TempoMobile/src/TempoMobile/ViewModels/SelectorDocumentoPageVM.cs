/*
 * Lets the user attach, replace, delete or restore one document, with an image preview when the
 * content is an image. Documento is the working value and DocumentoOriginal is the value that undo
 * returns to. On first appearance, a document with a CodigoInterno of 0 or more is downloaded
 * through the documents service, while a lower code shows the bytes already held in Datos.
 * Choosing a file sets ImagenMediaFile and then ImagenMediaFileThumb, and each raises its own
 * event to subscribers. The thumb setter builds DocumentoImage, which in turn drives
 * ImageIsVisible, and UndoVisibility gates the undo command.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using FenveRix.Bootstrapping;
using FenveRix.Helpers;
using Plugin.Media.Abstractions;
using TempoMobile.Core;
using TempoMobile.Core.PickPhoto;
using TempoMobile.Core.Services.Interfaces;
using static TempoMobile.Core.TMSettings;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.ViewModels.Base;
using Xamarin.Forms;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.ViewModels
{
    public class SelectorDocumentoPageVM : TMBaseViewModel
    {
        string _textoInvalidDocumentPreview;
        bool _invalidDocumentPreview;
        bool _puedeModificarDocumento;

        MediaFile _mediaFile;
        MediaFile _mediaThumb;
        ImageSource _marcajeImage;

        IPickPhotoStrategy _pickPhotoStrategy;
        /// <summary>
        /// Working document. It becomes null after a delete, and after a load or an undo it refers
        /// to the same object as _documentoOriginal.
        /// </summary>
        Documento _documento;
        Documento _documentoOriginal;

        private IDocumentosService _documentosService;

        bool _undoVisibility;

        /// <summary>
        /// True only until the end of the first OnAppearingAsync, so later appearances keep the
        /// current selection instead of reloading.
        /// </summary>
        bool _firstLoad;

        /// <summary>
        /// Signature shared by both selection events. The argument is the picked MediaFile, or null
        /// when the document is cleared.
        /// </summary>
        public delegate void DocumentoSelectedEventHandler(object sender, MediaFile e);
        public event DocumentoSelectedEventHandler OnDocumentoSelected;
        public event DocumentoSelectedEventHandler OnDocumentoThumbSelected;

        private IWebClientCaller _webClientCaller;
        private FenveRix.Helpers.IImageHelper imageHelper;

        bool imageIsVisible;

        #region "Bindable properties"

        public string TextoInvalidDocumentPreview
        {
            get { return _textoInvalidDocumentPreview; }
            set { SetProperty(ref _textoInvalidDocumentPreview, value, nameof(TextoInvalidDocumentPreview)); }
        }

        /// <summary>
        /// Plain setters with no change notification; both properties are read only when the page
        /// appears, so they must be set before then.
        /// </summary>
        public Documento DocumentoOriginal
        {
            get { return _documentoOriginal; }
            set { _documentoOriginal = value; }
        }

        public Documento Documento
        {
            get { return _documento; }
            set { _documento = value; }
        }

        /// <summary>
        /// Setting a value also sets ImageIsVisible, so null hides the preview and any non-null
        /// source shows it.
        /// </summary>
        public ImageSource DocumentoImage
        {
            get { return _marcajeImage; }
            set
            {
                SetProperty(ref _marcajeImage, value, nameof(DocumentoImage));
                ImageIsVisible = value != null;
            }
        }

        /// <summary>
        /// The event fires on every assignment, including null, so subscribers also learn when the
        /// document is removed or undone to nothing.
        /// </summary>
        public MediaFile ImagenMediaFile
        {
            get { return _mediaFile; }
            set
            {
                _mediaFile = value;
                OnDocumentoSelected?.Invoke(this, value);
            }
        }

        /// <summary>
        /// The stream factory calls value.GetStream each time the image source is loaded, so the
        /// preview reads the media file itself, not a cached copy.
        /// </summary>
        public MediaFile ImagenMediaFileThumb
        {
            get { return _mediaThumb; }
            set
            {
                _mediaThumb = value;
                OnDocumentoThumbSelected?.Invoke(this, value);

                if (value != null)
                {
                    DocumentoImage = ImageSource.FromStream(() =>
                    {
                        return value.GetStream();
                    });
                }
                else
                {
                    DocumentoImage = null;
                }
            }
        }

        public bool ImageIsVisible
        {
            get { return imageIsVisible; }
            set { SetProperty(ref imageIsVisible, value, nameof(ImageIsVisible)); }
        }

        public bool InvalidDocumentPreview
        {
            get { return _invalidDocumentPreview; }
            set { SetProperty(ref _invalidDocumentPreview, value, nameof(InvalidDocumentPreview)); }
        }

        public bool UndoVisibility
        {
            get { return _undoVisibility; }
            set { SetProperty(ref _undoVisibility, value, nameof(UndoVisibility)); }
        }

        public ICommand AttachDocumentCommand { get; private set; }
        public ICommand UndoPhotoCommand { get; private set; }

        public bool PuedeModificarDocumento
        {
            get { return _puedeModificarDocumento; }
            set { SetProperty(ref _puedeModificarDocumento, value, nameof(PuedeModificarDocumento)); }
        }

        #endregion

        public SelectorDocumentoPageVM() : base()
        {
            _firstLoad = true;

            // Editing is allowed by default. Setting this to false makes PickPhoto return without
            // showing the action sheet.
            PuedeModificarDocumento = true;

            _pickPhotoStrategy = Bootstrapper.Container.Resolve<IPickPhotoStrategy>();
            _documentosService = Bootstrapper.Container.Resolve<IDocumentosService>();

            _webClientCaller = Bootstrapper.Container.Resolve<IWebClientCaller>();
            imageHelper = Bootstrapper.Container.Resolve<IImageHelper>();

            AttachDocumentCommand = new Command(async () => { await PickPhoto(); });
            // The undo command does nothing unless UndoVisibility is true, and UndoDocumento sets
            // it back to false, so a second tap has no effect until the next change.
            UndoPhotoCommand = new Command(async () =>
            {
                if (UndoVisibility)
                    await UndoDocumento();
            });
        }

        public override async Task OnAppearingAsync()
        {
            // Screen texts are set before the base call on both appearing and resuming.
            EstablecerTextosDeLaPantalla();

            await base.OnAppearingAsync();

            if(_firstLoad)
            {
                if (Documento != null)
                {
                    // A code of 0 or more triggers a server fetch. A lower code means the document
                    // only exists locally, so undo is offered at once and Datos, if present, is
                    // previewed directly.
                    if (Documento.CodigoInterno > -1)
                    {
                        await LoadDocumento();
                    }
                    else
                    {
                        UndoVisibility = true;

                        if (Documento.Datos != null)
                        {
                            DocumentoImage = ImageSource.FromStream(() =>
                            {
                                return new MemoryStream(Documento.Datos);
                            });
                        }
                    }

                }
                else
                {
                    // With no working document but an original present, undo is offered so the
                    // original can be restored.
                    if (DocumentoOriginal != null)
                    {
                        UndoVisibility = true;
                    }
                }
            }

            // Cleared after the first pass whatever branch ran, including when both Documento and
            // DocumentoOriginal are null.
            _firstLoad = false;
        }

        protected override async Task OnResumeActionsAsync()
        {
            EstablecerTextosDeLaPantalla();

            await base.OnResumeActionsAsync();
        }

        private void EstablecerTextosDeLaPantalla()
        {
            Title = Textos.DOCUMENTO;
            TextoInvalidDocumentPreview = Textos.INVALID_DOCUMENTO_PREVIEW;
        }

        /// <summary>
        /// Deleting sets Documento to null, raises OnDocumentoSelected with null, hides the preview
        /// and enables undo. ImagenMediaFileThumb keeps its value.
        /// </summary>
        private void ResetImage()
        {
            Documento = null;
            ImagenMediaFile = null;
            DocumentoImage = null;
            UndoVisibility = true;
            InvalidDocumentPreview = false;
        }

        /// <summary>
        /// Restores DocumentoOriginal as the working document and hides undo. When the original has
        /// no bytes, the media file and preview are cleared instead.
        /// </summary>
        private async Task UndoDocumento()
        {
            // A zero-length Datos array is handled the same as a missing one.
            if (DocumentoOriginal != null && DocumentoOriginal.Datos != null && DocumentoOriginal.Datos.Length > 0)
            {
                // Each GetStream call on this MediaFile returns a new MemoryStream over the same
                // byte array.
                ImagenMediaFile = new MediaFile(DocumentoOriginal.NombreDocumento, () =>
                {
                    return new MemoryStream(DocumentoOriginal.Datos);
                });

                // Ordinal, case-sensitive substring test: "image/jpeg" gets a preview, while
                // "application/pdf" clears the image and raises the invalid-preview flag.
                if (DocumentoOriginal.ContentType.Contains("image/"))
                {
                    DocumentoImage = ImageSource.FromStream(() =>
                    {
                        return new MemoryStream(Documento.Datos);
                    });
                }
                else
                {
                    DocumentoImage = null;
                    InvalidDocumentPreview = true;
                }
            }
            else
            {
                ImagenMediaFile = null;
                DocumentoImage = null;
            }

            Documento = DocumentoOriginal;

            UndoVisibility = false;
            await Task.CompletedTask;
        }

        /// <summary>
        /// The delete option appears only when a document exists. The result is compared with the
        /// button labels, so any other result, such as the cancel text, leaves the state unchanged.
        /// </summary>
        private async Task PickPhoto()
        {
            if (!PuedeModificarDocumento)
                return;

            string title = Textos.CAMARA_ORIGEN;
            string cancel = Textos.CANCELAR;
            string destruktiv = null;
            string camaraButton = Textos.CAMARA;
            string galeriaButton = Textos.GALERIA;
            string eliminarButton = Textos.ELIMINAR_IMAGEN;

            string result = string.Empty;

            if (Documento != null)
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
                // Uses the rear camera for the camera option. A null file leaves the current
                // document and preview untouched.
                var file = await _pickPhotoStrategy.GetMediaFile(type, Plugin.Media.Abstractions.CameraDevice.Rear);
                if (file != null)
                {
                    ImagenMediaFile = file;
                    // The same file is set as the thumb, which raises OnDocumentoThumbSelected and
                    // builds the preview from it.
                    ImagenMediaFileThumb = ImagenMediaFile;

                    // A newly picked file clears any earlier invalid-preview flag and makes undo
                    // available.
                    InvalidDocumentPreview = false;
                    UndoVisibility = true;
                }
            }
            else if (result.Equals(eliminarButton))
            {
                ResetImage();
            }
        }

        /// <summary>
        /// Requires DocumentoOriginal to be set, because its Identificador is read inside the call.
        /// </summary>
        private async Task LoadDocumento()
        {
            int usuarioConectado = UsuarioSettings.ID;

            using (ShowLoading(Textos.GUARDANDO))
            {
                var resApi = await _webClientCaller.ExecuteAction(() => _documentosService.GetDocumentoAsync(usuarioConectado, DocumentoOriginal.Identificador));

                // On success the bytes are stored on DocumentoOriginal and Documento is pointed at
                // that same object, so both properties share one instance afterwards.
                if (resApi.Success)
                {
                    DocumentoOriginal.Datos = resApi.Result;
                    Documento = DocumentoOriginal;

                    if (Documento.Datos != null && Documento.Datos.Length > 0)
                    {
                        ImagenMediaFile = new MediaFile(DocumentoOriginal.NombreDocumento, () =>
                        {
                            return new MemoryStream(DocumentoOriginal.Datos);
                        });

                        if (Documento.ContentType.Contains("image/"))
                        {
                            DocumentoImage = ImageSource.FromStream(() =>
                            {
                                return new MemoryStream(Documento.Datos);
                            });
                        }
                        else
                        {
                            // Non-image content gets no preview; only the invalid-preview flag is
                            // raised.
                            InvalidDocumentPreview = true;
                        }
                    }
                }
                else
                {
                    // Unauthorized failures show no alert here; every other failure shows the
                    // no-connection message.
                    if (!resApi.WebApiException.IsUnauthorized)
                    {
                        var config = new Acr.UserDialogs.AlertConfig()
                        {
                            Message = Textos.SIN_CONEXION_SERVIDOR,
                            Title = Textos.ERROR,
                            OkText = Textos.ACEPTAR
                        };

                        ShowAlert(config);
                    }
                }

                // IsBusy is cleared inside the using block, before the loading dialog is disposed.
                IsBusy = false;
            }
        }
    }
}
