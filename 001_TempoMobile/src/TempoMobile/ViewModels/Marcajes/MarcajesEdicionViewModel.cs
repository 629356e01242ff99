/*
 * Sets which parts of a punch record the standard edit screen may change, based on the server API
 * version and the user's permission settings. From 9.0.0, documents follow the attach permission
 * and comments are always editable. From 3.0.0 up to 9.0.0, documents need both attach
 * permissions, and comments need the modify permission or document access. Below 3.0.0 neither
 * flag is set here.
 */
using TempoMobile.Core.Enumerations;
using TempoMobile.Core.Helpers;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Models;
using Xamarin.Forms;

using SPMDocumentos = TempoMobile.Core.TMSettings.PermisosSettings;

namespace TempoMobile.ViewModels.Marcajes
{
    public class MarcajesEdicionViewModel : BaseMarcajesEdicionViewModel
    {
        #region Constructor

        public MarcajesEdicionViewModel() : base()
        {
            // Parsing throws if the version string is not a valid version. For example, "9.2.1"
            // takes the first branch and "4.0.0" the second.
            var apiAssemblyVersion = new System.Version(VersionSettings.ApiAssemblyVersion);
            if (apiAssemblyVersion >= new System.Version(9, 0, 0))
            {
                _puedeModificarDocumento = SPMDocumentos.ADJUNTAR_DOCUMENTOS_AL_MARCAJE;
                _puedeModificarComentario = true;
            }
            else if (apiAssemblyVersion >= new System.Version(3, 0, 0))
            {
                _puedeModificarDocumento = SPMDocumentos.ADJUNTAR_DOCUMENTOS_AL_MARCAJE && SPMDocumentos.CONSULTA_MOVIMIENTOS_ADJUNTAR_DOCUMENTOS;
                _puedeModificarComentario = SPMDocumentos.CONSULTA_MOVIMIENTOS_MODIFICAR || _puedeModificarDocumento;
            }

            // Incidence and task editing depend only on the modify permission, whatever the API
            // version.
            _puedeModificarIncidencia = SPMDocumentos.CONSULTA_MOVIMIENTOS_MODIFICAR;
            _puedeModificarTarea = SPMDocumentos.CONSULTA_MOVIMIENTOS_MODIFICAR;
            // Unlike the validation screens, this screen checks incidence changes against the
            // attached document.
            _comprobarCambioDeIncidenciaConDocumento = true;
        }

        #endregion Constructor
    }
}
