/*
 * Drives the screen where a supervisor reviews a punch record waiting for validation. The
 * constructor turns off every edit flag and marks the screen as a validation screen.
 * ApprovalCommand and DenialCommand each ask for a comment; on OK they call ResetAction and hand
 * the decision to ValidateAsync, which posts an AnnotationValidation and passes a successful
 * result to UpdateUI. UpdateUI shows a response-level or per-record error, or on a clean result
 * reloads the record and options. It then notifies the host through SetErrorAction and
 * UpdateUIList, recalculates the pending validations, and closes the page when no error remains. A
 * detail line and the person's photo are also built for display.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Threading.Tasks;
using Autofac;
using Acr.UserDialogs;
using FenveRix;
using FenveRix.Bootstrapping;
using FenveRix.Helpers;
using TempoMobile.Core;
using TempoMobile.Models.Anotaciones;
using TempoMobile.WebClient.PCL.Models;
using TempoMobile.WebClient.PCL.Enumerations;
using Bootstrapper = FenveRix.Bootstrapping.Bootstrapper;
using TempoMobile.Core.Services;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.Core.CrashReporting;

namespace TempoMobile.ViewModels.Marcajes
{
    public class MarcajesEdicionValidacionViewModel : BaseMarcajesEdicionViewModel
    {
        #region atributos

        IAnotacionesService _annotationsService;

        private IEquipoBlocService equipoBlocService;
        private IImageHelper imageHelper;
        private string errorMessage;
        private string detalleMarcaje;
        private Command denialCommand;
        private Command approvalCommand;
        private bool errorMessageVisible;
        private ImageSource _image;
        private Color _imageBorderColor;
        #endregion

        #region Propiedades

        
        /// <summary>
        /// Bound error text, set by UpdateUI and cleared when a validation comes back with no
        /// errors.
        /// </summary>
        public string ErrorMessage
        {
            get { return errorMessage; }
            set { SetProperty(ref this.errorMessage, value); }
        }

        public bool ErrorMessageVisible
        {
            get { return errorMessageVisible; }
            set { SetProperty(ref this.errorMessageVisible, value); }
        }

        private string completeName;
        public string CompleteName
        {
            get { return this.completeName; }
            set { this.SetProperty(ref this.completeName, value); }
        }

        public string DetalleMarcaje
        {
            get { return this.detalleMarcaje; }
            set { this.SetProperty(ref this.detalleMarcaje, value); }
        }

        public ImageSource Image
        {
            // Falls back to the embedded "user_blue" resource whenever no image has been set, so
            // the view never binds to null.
            get { return this._image ?? ImageSource.FromResource("user_blue", sourceAssembly: null); }
            set { this.SetProperty(ref this._image, value); }
        }

        public Color ImageBorderColor
        {
            get { return this._imageBorderColor; }
            set { SetProperty(ref this._imageBorderColor, value); }
        }

        public Command ApprovalCommand
        {
            get
            {
                // Created once on first access and cached. The async lambda makes execution
                // fire-and-forget from the command's point of view.
                return this.approvalCommand ?? (this.approvalCommand = new Command(async () => await ApproveAsync()));
            }
        }

        public Command DenialCommand
        {
            get
            {
                return this.denialCommand ?? (this.denialCommand = new Command(async () => await DenyAsync()));
            }
        }

        /// <summary>
        /// Optional callbacks supplied by the hosting page. Every call site uses null checks, so
        /// leaving them unset is allowed.
        /// </summary>
        public Action<ValidationResponse, eTipoValidacion> UpdateUIList { get; set; }
        /// <summary>
        /// Invoked after the comment prompt is confirmed and before the validation request is sent.
        /// </summary>
        public Action ResetAction { get; set; }
        public Action<string> SetErrorAction { get; set; }

        #endregion

        #region Contructores
        /// <summary>
        /// Resolves the services from the shared container. All modify flags are false, so nothing
        /// on this screen can be edited.
        /// </summary>
        public MarcajesEdicionValidacionViewModel() : base()
        {
            _annotationsService = Bootstrapper.Container.Resolve<IAnotacionesService>();

            equipoBlocService = Bootstrapper.Container.Resolve<IEquipoBlocService>();
            imageHelper = Bootstrapper.Container.Resolve<IImageHelper>();

            _puedeModificarIncidencia = false;
            _puedeModificarComentario = false;
            _puedeModificarDocumento = false;
            _puedeModificarTarea = false;
            _comprobarCambioDeIncidenciaConDocumento = false;

            this.IsValidation = true;
        }

        #endregion

        #region Métodos

        public void InitParameters(int idEtempo, DateTime fecha, int usuarioId)
        {
            this._idEtempo = idEtempo;
            _fecha = fecha;
            _usuarioId = usuarioId;
        }
        
        /// <summary>
        /// Takes the culture from the user's language while connected and uses Spanish otherwise.
        /// An exit at 17:05 gives "&lt;SALIDA text&gt; 17:05 &lt;weekday&gt; &lt;short date&gt;" in
        /// that culture. A direction outside the four cases leaves the type empty, so the line
        /// starts with a space.
        /// </summary>
        protected override void SetDetalleMarcaje()
        {
            CultureInfo ci = TMSettings.UsuarioSettings.CONECTADO ? new CultureInfo(TMSettings.UsuarioSettings.IDIOMA) : new CultureInfo("ES");

            string type = string.Empty;
            switch (this.Marcaje.SentidoPaso)
            {
                case SentidosDePaso.Entrada:
                    type = TMSettings.Textos.ENTRADA;
                    break;
                case SentidosDePaso.Salida:
                    type = TMSettings.Textos.SALIDA;
                    break;
                case SentidosDePaso.Automatico:
                    type = TMSettings.Textos.AUTOMATICO;
                    break;
                case SentidosDePaso.Comedor:
                    type = TMSettings.Textos.COMEDOR;
                    break;
            };

            string time = this.Marcaje.Fecha.ToString("HH:mm", ci);
            string day = this.Marcaje.Fecha.ToString("dddd", ci);

            DetalleMarcaje = string.Format("{0} {1} {2} {3}", type, time, day, this.Marcaje.Fecha.ToString("d", ci));
        }

        protected override void EstablecerTextosDeLaPantalla()
        {
            base.Title = TMSettings.Textos.DETALLE;
            this.LocationMessage = TMSettings.Textos.LOCALIZACION;
        }

        protected override async Task CargarOpciones()
        {
            // Completes at once; the await only keeps the override asynchronous.
            await Task.Delay(0);

            this.IncidencesVisibility = true;
            this.TareaVisibility = true;
            // Shows the incidence and task rows and rebuilds the table. UpdateUI also calls this
            // after a clean validation.
            this.InitializeTable();
        }

        /// <summary>
        /// The attached document can never be changed from the validation screen.
        /// </summary>
        protected override bool CheckCanModifyDocument()
        {
            return false;
        }
        
        /// <summary>
        /// Cancelling the prompt returns without resetting the host or calling the server. Denial
        /// follows the same path.
        /// </summary>
        private async Task ApproveAsync()
        {
            var comentarioApprove = await this.PromptComentarioAsync();

            if (comentarioApprove.Ok)
            {
                if (this.ResetAction != null)
                {
                    this.ResetAction.Invoke();
                }

                await this.ValidateAsync(eTipoValidacion.Aprobacion, comentarioApprove);
            }
        }

        private async Task DenyAsync()
        {
            var comentarioDeny = await this.PromptComentarioAsync();

            if (comentarioDeny.Ok)
            {
                if (this.ResetAction != null)
                {
                    this.ResetAction.Invoke();
                }

                await this.ValidateAsync(eTipoValidacion.Denegacion, comentarioDeny);
            }
        }

        /// <summary>
        /// The prompt can be cancelled, which leaves Ok false. When Ok is true, the comment may
        /// still be an empty string and is sent as typed.
        /// </summary>
        private async Task<PromptResult> PromptComentarioAsync()
        {
            return await UserDialogs.Instance.PromptAsync(new PromptConfig
            {
                InputType = InputType.Name,
                IsCancellable = true,
                Message = TMSettings.Textos.COMENTARIO
            });
        }

        /// <summary>
        /// Función que recupera el <see cref="AnnotationIdentifier"/> de la Anotación a aprobar.
        /// En este caso siempre es un marcaje y por eso el tipo es fijo
        /// </summary>
        private AnnotationIdentifier GetAnnotationToValidate()
        {
            // A record with no IdEtempo yields id 0.
            return new AnnotationIdentifier
                {
                Id = Marcaje.IdEtempo ?? 0,
                Type = eTipoAnotacion.Movimiento,
                };
        }

        private async Task ValidateAsync(eTipoValidacion tipoValidacion, PromptResult result)
        {
            // The loading dialog closes when the using block ends. UpdateUI may close it earlier.
            using (var dialog = UserDialogs.Instance.Loading(string.Empty))
            {
                AnnotationValidation validationModel = new AnnotationValidation
                {
                    Id = Marcaje.IdEtempo ?? 0,
                    Comentario = result.Value,
                    TipoValidacion = tipoValidacion,
                    TipoAnotacion = eTipoAnotacion.Movimiento
                };

                var validationResult = await WebClientCaller.ExecuteAction(() => _annotationsService.ValidateAsync(TMSettings.UsuarioSettings.ID, validationModel));
                // A successful call hands everything to UpdateUI, including errors reported inside
                // the response body.
                if (validationResult.Success)
                {
                    await this.UpdateUI(validationResult.Result, tipoValidacion, dialog);
                    return;
                }

                if (validationResult.WebApiException != null)
                {
                    // Every API exception is sent to crash reporting, unauthorized ones included,
                    // but only authorized failures get an alert.
                    CrashReport.Instance.Send(validationResult.WebApiException);

                    if (!validationResult.WebApiException.IsUnauthorized)
                    {
                        string messageResult = string.IsNullOrEmpty(validationResult.WebApiException.Error?.message) ? validationResult.WebApiException.Message : validationResult.WebApiException.Error?.message;
                        var alert = new AlertConfig()
                        {
                            Message = messageResult ?? string.Empty,
                            Title = TMSettings.Textos.ERROR,
                            OkText = TMSettings.Textos.ACEPTAR
                        };
                        this.ShowAlert(alert);
                        return;
                    }
                }
                else if (validationResult.NoConnectivity)
                {
                    var alert = new AlertConfig()
                    {
                        Message = validationResult.NoServerConnectivity ? TMSettings.Textos.SIN_CONEXION_SERVIDOR : TMSettings.Textos.SIN_CONEXION_INTERNET,
                        Title = TMSettings.Textos.ERROR,
                        OkText = TMSettings.Textos.ACEPTAR
                    };
                    this.ShowAlert(alert);
                }
            }
        }

        /// <summary>
        /// Handles three outcomes of a successful call: a response-level error message, a list of
        /// per-record validation errors, or no errors at all.
        /// </summary>
        private async Task UpdateUI(ValidationResponse response, eTipoValidacion tipoValidacion, IProgressDialog dialog)
        {
            if (!string.IsNullOrEmpty(response?.ErrorMessage))
            {
                // The loading dialog is closed before the error is shown. This branch returns
                // early, so pending validations are not recalculated and the page stays open.
                if (dialog != null && dialog.IsShowing)
                {
                    dialog.Dispose();
                }
                this.ErrorMessage = response.ErrorMessage;
                this.ErrorMessageVisible = !string.IsNullOrEmpty(response.ErrorMessage);
                this.SetErrorAction?.Invoke(this.ErrorMessage);
                this.UpdateUIList?.Invoke(response, tipoValidacion);
                return;
            }

            var errors = response?.ValidationErrors;
            if (errors != null && errors.Any())
            {
                // Only an error whose id and movement type match this record sets the message. A
                // non-empty list with no match leaves ErrorMessage at its previous value.
                var error = errors.FirstOrDefault(val => val.Id == Marcaje.IdEtempo &&
                                                                      eTipoAnotacion.Movimiento == val.TipoAnotacion);
                if (error != null)
                {
                    this.ErrorMessage = errors.FirstOrDefault().Mensaje;
                    this.ErrorMessageVisible = !string.IsNullOrEmpty(errors.FirstOrDefault().Mensaje);
                }
            }
            else
            {
                // A clean result clears the error and reloads the record and options, so the
                // screen shows its new validation state.
                this.ErrorMessage = null;
                this.ErrorMessageVisible = false;

                await LoadMarcaje();
                await CargarOpciones();
            }
            // The host is notified on both the error path and the success path, with the current
            // message (null after success).
            this.SetErrorAction?.Invoke(this.ErrorMessage);
            this.UpdateUIList?.Invoke(response, tipoValidacion);
            // Refreshes the app-wide count of pending validations after every outcome except a
            // response-level error.
            TempoMobileApp.CalculatePendingValidations();

            // The page closes only when no error text remains after the steps above.
            if (string.IsNullOrEmpty(this.ErrorMessage))
            {
                await this.Navigator.PopAsync();
            }
        }

        protected override async Task GetImageAsync(int? personaId)
        {
            // Without a person id nothing is loaded, and Image keeps its getter fallback.
            if (!personaId.HasValue) { return; }

            int usuarioConectado = TMSettings.UsuarioSettings.ID;
            var result = await WebClientCaller.ExecuteAction(() => this.equipoBlocService.GetImagenPersona(usuarioConectado, personaId.Value));
            // A 404 means the person has no photo and gets no alert; unauthorized responses are
            // also skipped.
            if (!result.Success && result.WebApiException != null && result.WebApiException.HttpStatusCode != System.Net.HttpStatusCode.NotFound && !result.WebApiException.IsUnauthorized)
            {
                var alert = new AlertConfig()
                {
                    Message = TMSettings.Textos.SIN_CONEXION_SERVIDOR,
                    Title = TMSettings.Textos.ERROR,
                    OkText = TMSettings.Textos.ACEPTAR
                };
                this.ShowAlert(alert);
            }

            ImageSource source = null;
            // An empty or null byte array leaves source null, so the default resource is used.
            if (result.Result != null && result.Result.Length > 0)
            {
                source = imageHelper.ObtenerImageSource(result.Result);
            }

            // Both properties are set on the main thread because they raise change notifications
            // for bound views.
            ThreadHelper.RunOnMainThread(() => 
            {
                this.ImageBorderColor = Marcaje.SentidoPasoColor;
                this.Image = source ?? ImageSource.FromResource("user_blue", sourceAssembly: null);
            });
        }
        #endregion
    }
}
