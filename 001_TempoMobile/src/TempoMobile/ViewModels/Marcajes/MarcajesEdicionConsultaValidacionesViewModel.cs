/*
 * Shows a punch record on the validations query screen, where the attached document is the only
 * thing that can change, and only when the annotation-detail strategy allows image selection for
 * movement annotations. Save first calls CheckChanges, which compares the document's internal code
 * in OriginalData with the current Documento. Only on a change does it build an update request and
 * send it through PutAnotacion inside a loading indicator. A response carrying an annotation pops
 * the page; API or connectivity failures show an alert. InitParameters fills the record id, date
 * and user fields that the base class holds.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using TempoMobile.ChangeTracking;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using FenveRix.Bootstrapping;
using TempoMobile.Core;
using TempoMobile.Core.Services;
using TempoMobile.Core.Enumerations;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Models;
using Autofac;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.Core.WebApiHelpers;

namespace TempoMobile.ViewModels.Marcajes
{
    public class MarcajesEdicionConsultaValidacionesViewModel : BaseMarcajesEdicionViewModel
    {
        #region atributos

        private IAnotacionesService _annotationsService;

        #endregion

        #region constructores

        public MarcajesEdicionConsultaValidacionesViewModel() : base()
        {
            _annotationsService = Bootstrapper.Container.Resolve<IAnotacionesService>();

            // Incidence and comment stay read-only here, and this screen never checks incidence
            // changes against the document.
            _puedeModificarIncidencia = false;
            _puedeModificarComentario = false;
            _puedeModificarDocumento = this._annotationDetailOptionsStrategy.TienePermisoSeleccionarImagenDisponible(eTipoAnotacion.Movimiento);
            _comprobarCambioDeIncidenciaConDocumento = false;
        }

        #endregion constructores

        #region metodos
        /// <summary>
        /// Stores the record id, date and user in inherited fields; it only assigns them and loads
        /// nothing.
        /// </summary>
        public void InitParameters(int idEtempo, DateTime fecha, int usuarioId)
        {
            this._idEtempo = idEtempo;
            _fecha = fecha;
            _usuarioId = usuarioId;
        }

        protected override void EstablecerTextosDeLaPantalla()
        {
            base.Title = TMSettings.Textos.DETALLE;
            this.SaveLabel = TMSettings.Textos.GUARDAR;
            this.LocationMessage = TMSettings.Textos.LOCALIZACION;
        }

        protected override async Task Save()
        {
            // Nothing is sent and the page stays open unless the document changed.
            if(this.CheckChanges() == eChangeStatus.Changed)
            {
                using (ShowLoading(TMSettings.Textos.GUARDANDO))
                {
                    var request = this.ObtenerObjetoPeticionUpdateAnotacion();
                    var updateResult = await WebClientCaller.ExecuteAction(() => this._annotationsService.PutAnotacion(TMSettings.UsuarioSettings.ID, request));
                    
                    // Navigation back needs a successful call and a non-null annotation in the
                    // result. A success without an annotation falls through every branch and
                    // leaves the page open with no message.
                    if (updateResult.Success && updateResult.Result != null && updateResult.Result.Annotation != null)
                    {
                        await this.Navigator.PopAsync();
                    }
                    else if (updateResult.WebApiException != null && !updateResult.WebApiException.IsUnauthorized)
                    {
                        // Uses the server's error message when it is non-empty and falls back to
                        // the exception message otherwise. A null result becomes an empty alert
                        // text.
                        string messageResult = string.IsNullOrEmpty(updateResult.WebApiException.Error?.message) ? updateResult.WebApiException.Message : updateResult.WebApiException.Error?.message;
                        var alert = new AlertConfig()
                        {
                            Message = messageResult ?? string.Empty,
                            Title = TMSettings.Textos.ERROR,
                            OkText = TMSettings.Textos.ACEPTAR
                        };
                        this.ShowAlert(alert);
                    }
                    else if (updateResult.NoConnectivity)
                    {
                        var alert = new AlertConfig()
                        {
                            Message = updateResult.NoServerConnectivity ? TMSettings.Textos.SIN_CONEXION_SERVIDOR : TMSettings.Textos.SIN_CONEXION_INTERNET,
                            Title = TMSettings.Textos.ERROR,
                            OkText = TMSettings.Textos.ACEPTAR
                        };
                        this.ShowAlert(alert);
                    }
                    this.IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Returns Changed in three cases: a document was added where there was none, the stored
        /// document was replaced by one with a different CodigoInterno, or it was removed (current
        /// becomes -1). For example, original code 5 and current null gives 5 vs -1, so Changed;
        /// both null gives Unchanged.
        /// </summary>
        private eChangeStatus CheckChanges()
        {
            eChangeStatus result = eChangeStatus.Unchanged;
            try
            {
                int originalDocumentRecordId = OriginalData[MarcajesEdicionViewModel.DOCUMENTO_IDENTIFICADOR] != null ? (OriginalData[MarcajesEdicionViewModel.DOCUMENTO_IDENTIFICADOR] as Documento).CodigoInterno : -1;
                int newDocumentRecordId = Documento != null ? Documento.CodigoInterno : -1;

                if (OriginalData[MarcajesEdicionViewModel.DOCUMENTO_IDENTIFICADOR] != null && originalDocumentRecordId != newDocumentRecordId ||
                    OriginalData[MarcajesEdicionViewModel.DOCUMENTO_IDENTIFICADOR] == null && Documento != null)
                {
                    result = eChangeStatus.Changed;
                }
            }
            catch (Exception exception)
            {
                // Any exception, such as a failed lookup or cast, is reported to App Center and
                // the method returns Unchanged, so Save does nothing.
                Crashes.TrackError(exception);
            }
            return result;
        }

        /// <summary>
        /// Needs Marcaje.IdEtempo to have a value, because .Value throws on null. Only the document
        /// is sent, typed as a movement annotation.
        /// </summary>
        private AnotacionUpdateRequestContent ObtenerObjetoPeticionUpdateAnotacion()
        {
            return new AnotacionUpdateRequestContent()
            {
                AnotacionId = Marcaje.IdEtempo.Value,
                TipoAnotacion = (int)eTipoAnotacion.Movimiento,
                Documento = Documento,
            };
        }
        #endregion
    }
}
