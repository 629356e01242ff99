/*
 * A view model for a detail page where the user approves or denies a pending annotation. The
 * approve and deny commands prompt for a comment, invoke ResetAction, and send an
 * AnnotationValidation to the annotations service behind a loading dialog. On success, UpdateUI
 * reports the outcome through SetErrorAction and UpdateUIList, recalculates pending validations
 * and, once no error message remains, pops the page. API and connectivity failures show alerts.
 * The view model also loads the person's picture through IEquipoBlocService and falls back to a
 * bundled resource.
 */
using Acr.UserDialogs;
using Autofac;
using FenveRix;
using FenveRix.Bootstrapping;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using TempoMobile.Core;
using TempoMobile.Core.CrashReporting;
using TempoMobile.Core.Services.Interfaces;
using static TempoMobile.Core.TMSettings;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.Models.Anotaciones;
using TempoMobile.Styles;
using TempoMobile.WebClient.PCL;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Models;
using Xamarin.Forms;

namespace TempoMobile.ViewModels.Anotaciones
{
    public class ValidationsDetailPageVM : BaseAnnotationDetail
    {
        #region Campos

        private string errorMessage;
        private Command denialCommand;
        private Command approvalCommand;
        private IEquipoBlocService equipoBlocService;
        private ImageSource _image;
        private string completeName;
        private Color _imageBorderColor;
        private bool isMarcajeGeo;
        private bool isMarcaje;

        #endregion

        #region Propiedades

        #region Propiedades para el UI
        public string ErrorMessage
        {
            get => errorMessage;
            set
            {
                SetProperty(ref errorMessage, value);
            }
        }

        public string CompleteName
        {
            get => completeName;
            set
            {
                SetProperty(ref completeName, value);
            }
        }

        public ImageSource Image
        {
            // When no image has been set, the getter returns the bundled "user_blue" resource from
            // the current assembly instead of null.
            get => _image ?? ImageSource.FromResource(@"user_blue", AssemblyHelper.CurrentAssembly);
            set
            {
                SetProperty(ref _image, value);
            }
        }

        public Color ImageBorderColor
        {
            get => _imageBorderColor;
            set
            {
                SetProperty(ref _imageBorderColor, value);
            }
        }

        public bool IsMarcajeGeo
        {
            get => isMarcajeGeo;
            set
            {
                SetProperty(ref isMarcajeGeo, value);
            }
        }

        public bool IsMarcaje
        {
            get => isMarcaje;
            set
            {
                SetProperty(ref isMarcaje, value);
            }
        }

        /// <summary>
        /// The command is created on first access and cached in the field, so bindings always get
        /// the same instance.
        /// </summary>
        public Command ApprovalCommand =>
            approvalCommand ?? (approvalCommand = new Command(async () => await ApproveAsync()));

        public Command DenialCommand =>
            denialCommand ?? (denialCommand = new Command(async () => await DenyAsync()));

        /// <summary>
        /// Set by the page and invoked from UpdateUI after a successful call, receiving the server
        /// response and whether it was an approval or a denial.
        /// </summary>
        public Action<ValidationResponse, eTipoValidacion> UpdateUIList { get; set; }
        /// <summary>
        /// Invoked only after the user accepts the comment prompt, just before the validation
        /// request is sent.
        /// </summary>
        public Action ResetAction { get; set; }

        /// <summary>
        /// Receives the current ErrorMessage after a successful call, which may be null when the
        /// validation succeeded.
        /// </summary>
        public Action<string> SetErrorAction { get; set; }

        #endregion


        #endregion

        #region Constructores

        public ValidationsDetailPageVM()
        {
            // The service comes from the Autofac container, so it must be registered before this
            // view model is constructed.
            equipoBlocService = Bootstrapper.Container.Resolve<IEquipoBlocService>();
            IsValidation = true;
            ImageBorderColor = Colors.UndefinedColor;
            IsMarcaje = false;

        }

        #endregion

        #region Métodos

        /// <summary>
        /// Returns false unconditionally, so a validation detail never reports the document as
        /// modifiable.
        /// </summary>
        protected override bool CheckCanModifyDocument()
        {
            return false;
        }

        /// <summary>
        /// Returns false unconditionally, so a validation detail never reports the annotation as
        /// deletable.
        /// </summary>
        protected override bool CheckCanDeleteAnnotation()
        {
            return false;
        }

        /// <summary>
        ///     Método que al aprobar realizar la llamada a la validación.
        /// </summary>
        private async Task ApproveAsync()
        {
            // If the prompt is cancelled, result.Ok is false, so nothing is reset and no request
            // is sent.
            PromptResult result = await PromptComentarioAsync();
            if (result.Ok)
            {
                ResetAction?.Invoke();
                // The text typed in the prompt becomes the validation comment, and it may be
                // empty.
                await ValidateAsync(eTipoValidacion.Aprobacion, result);
            }
        }

        /// <summary>
        ///     Método que al denegar realizar la llamada a la validación.
        /// </summary>
        private async Task DenyAsync()
        {
            PromptResult result = await PromptComentarioAsync();
            if (result.Ok)
            {
                ResetAction?.Invoke();
                await ValidateAsync(eTipoValidacion.Denegacion, result);
            }
        }

        /// <summary>
        ///     Método que muestro un Prompt para aceptar el comentario. <br />
        /// </summary>
        private async Task<PromptResult> PromptComentarioAsync()
        {
            // A cancellable prompt with localized texts. Its Value is passed on as the comment.
            PromptConfig config = new PromptConfig
            {
                InputType = InputType.Name,
                IsCancellable = true,
                Message = Textos.COMENTARIO,
                OkText = Textos.ACEPTAR,
                CancelText = Textos.CANCELAR
            };

            PromptResult result = await UserDialogs.Instance.PromptAsync(config);
            return result;
        }

        private AnnotationIdentifier GetAnnotationToValidate()
        {
            // Builds the identifier from the current Detalle, casting its integer TipoAnotacion to
            // the enum.
            AnnotationIdentifier validationModel = new AnnotationIdentifier
            {
                Id = Detalle.Id,
                Type = (eTipoAnotacion)Detalle.TipoAnotacion
            };

            return validationModel;
        }

        /// <summary>
        ///     Realiza el loading mientras va realizando el proceso de validación.<br />
        /// </summary>
        private async Task ValidateAsync(eTipoValidacion tipoValidacion, PromptResult result)
        {
            // The loading dialog stays up for the whole request and is disposed when the using
            // block ends. UpdateUI may close it earlier when the server returns an error message.
            using (IProgressDialog dialog = UserDialogs.Instance.Loading())
            {
                AnnotationValidation validationModel = new AnnotationValidation
                {
                    Id = Detalle.Id,
                    TipoAnotacion = (eTipoAnotacion)Detalle.TipoAnotacion,
                    Comentario = result.Value,
                    TipoValidacion = tipoValidacion
                };
                
                // Ejecuta la llamada a la API.
                var res = await WebClientCaller.ExecuteAction(() => _annotationsService.ValidateAsync(UsuarioSettings.ID,
                    validationModel));
                // Chequea resultado.
                if (res.Success)
                {
                    await UpdateUI(res.Result, tipoValidacion, dialog);
                }
                // Si hubo errores, muestra alerta correspondiente.
                else if (res.WebApiException != null)
                {
                    // Every API exception is sent to crash reporting, but unauthorized responses
                    // get no alert.
                    CrashReport.Instance.Send(res.WebApiException);
                    if (!res.WebApiException.IsUnauthorized)
                    {
                        // Prefers the server's error body. For example, if Error.message is null
                        // or empty, the exception's own Message is shown instead.
                        string message = string.IsNullOrEmpty(res.WebApiException.Error?.message)
                            ? res.WebApiException.Message
                            : res.WebApiException.Error?.message;
                        AlertConfig config = new AlertConfig { Message = message ?? string.Empty, Title = Textos.ERROR, OkText = Textos.ACEPTAR };
                        ShowAlert(config);
                    }
                }
                else if (res.NoConnectivity)
                {
                    // Tells an unreachable server apart from a missing internet connection.
                    AlertConfig config = new AlertConfig
                    {
                        Message = res.NoServerConnectivity
                            ? Textos.SIN_CONEXION_SERVIDOR
                            : Textos.SIN_CONEXION_INTERNET,
                        Title = Textos.ERROR,
                        OkText = Textos.ACEPTAR
                    };
                    ShowAlert(config);
                }
            }
        }

        private async Task UpdateUI(ValidationResponse response, eTipoValidacion tipoValidacion, IProgressDialog dialog)
        {
            // A top-level ErrorMessage from the server closes the loading dialog first so the
            // error is visible. This branch neither reloads the detail, recalculates pending
            // validations nor leaves the page.
            if (!string.IsNullOrEmpty(response?.ErrorMessage))
            {
                if (dialog != null && dialog.IsShowing)
                {
                    dialog.Dispose();
                }

                ErrorMessage = response.ErrorMessage;
                ErrorMessageVisible = !string.IsNullOrEmpty(response.ErrorMessage);
                SetErrorAction?.Invoke(ErrorMessage);
                UpdateUIList?.Invoke(response, tipoValidacion);
            }
            else
            {
                if (response?.ValidationErrors != null && response.ValidationErrors.Any())
                {
                    // The error is shown only if some entry matches this annotation's Id and type.
                    // The message displayed is the Mensaje of the first entry in the list.
                    if (response.ValidationErrors.FirstOrDefault(val => val.Id == Detalle.Id && (int)val.TipoAnotacion == Detalle.TipoAnotacion) != null)
                    {
                        ErrorMessage = response.ValidationErrors.FirstOrDefault()?.Mensaje;
                        ErrorMessageVisible = !string.IsNullOrEmpty(response.ValidationErrors?.FirstOrDefault()?.Mensaje);
                    }
                }
                else
                {
                    // With no validation errors, the error is cleared and the detail is reloaded
                    // from the server, using the year of FechaInicio.
                    ErrorMessage = null;
                    ErrorMessageVisible = false;
                    

                    await InitAsync(Detalle.Id, (eTipoAnotacion)Detalle.TipoAnotacion, Detalle.Aplicacion, Detalle.FechaInicio.Year);
                }
                // Both sub-branches notify the page and the list so they reflect the new state.
                SetErrorAction?.Invoke(ErrorMessage);
                UpdateUIList?.Invoke(response, tipoValidacion);
                // The pending-validation count is refreshed after every successful call that
                // reaches this branch.
                TempoMobileApp.CalculatePendingValidations();

                // En caso de que la sincronización sea correcta y no hayan errores, desapilamos de la pantalla de detalle de la anotación.
                if (string.IsNullOrEmpty(ErrorMessage))
                {
                    await Navigator.PopAsync();
                }
            }
        }

        protected override async Task GetImageAsync(int? personaId)
        {
            // Without a person id, no request is made and the current image is left unchanged.
            if (!personaId.HasValue)
            {
                return;
            }

            int idUsuarioConectado = UsuarioSettings.ID;

            var res = await WebClientCaller.ExecuteAction(() => equipoBlocService.GetImagenPersona(idUsuarioConectado, personaId.Value));

            if (!res.Success)
            {
                // 404 and unauthorized responses are silent. A missing picture then simply falls
                // back to the default image below.
                if (res.WebApiException != null &&
                    res.WebApiException.HttpStatusCode != HttpStatusCode.NotFound &&
                    !res.WebApiException.IsUnauthorized)
                {
                    AlertConfig config = new AlertConfig
                    {
                        Message = Textos.SIN_CONEXION_SERVIDOR,
                        Title = Textos.ERROR,
                        OkText = Textos.ACEPTAR
                    };
                    ShowAlert(config);
                }
            }

            ImageSource imgSource = null;
            // A null or zero-length byte array is treated as having no picture.
            if (res.Result != null && res.Result.Length > 0)
            {
                imgSource = _imageHelper.ObtenerImageSource(res.Result);
            }

            // The property is set on the main thread because its change notification updates bound
            // views.
            ThreadHelper.RunOnMainThread(() =>
            {
                Image = imgSource ??
                    ImageSource.FromResource(@"user_blue");
            });
        }

        #endregion

    }
}
