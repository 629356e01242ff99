/*
 * Detail option for counter annotations. It labels the concept row CONTADOR and appends a value
 * row after the base request-data rows. Attaching an image requires both the counter attachment
 * permission and the validation attachment permission.
 */
using FenveRix.Behaviors;
using TempoMobile.Core;
using TempoMobile.Helpers;
using TempoMobile.Models;
using TempoMobile.Views.Cells;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.ViewModels.Annotationes
{
    internal class ContadorDetailOption : BaseAnnotationDetailOption, IAnnotationContadorDetailOption
    {
        #region Private Members

        private const string VALOR_IDENTIFICADOR = "Valor";

        protected override string ConceptoLabel => TMSettings.Textos.CONTADOR;

        #endregion


        #region IAnnotationDetailOptions members

        public override bool TienePermisoSeleccionarImagenDisponible()
        {
            return TMSettings.PermisosSettings.SOLICITAR_ANOTACION_CONTADOR_ADJUNTAR_DOCUMENTO && TMSettings.PermisosSettings.CONSULTA_VALIDACIONES_ADJUNTAR_DOCUMENTO;
        }

        public override ItemGroupViewModel OpcionesDatosSolicitud(IAnotacionDetalle anotacion)
        {
            var itemGroupViewModel = base.OpcionesDatosSolicitud(anotacion);
            // Index 3 places the value row right after the concept row, because the base method
            // adds exactly three rows. The annotation must be an AnotacionContadorDetalle with
            // ConceptoFormato set, or the cast or .Value throws. Valor is formatted by
            // ContadorHelper using that format converted to eFormatoHorario.
            itemGroupViewModel.Insert(3, new ItemViewModel<SMLinearTextCellModel>(TMSettings.Textos.VALOR, new SMLinearTextCellModel(VALOR_IDENTIFICADOR)
            {
                MainLabel = TMSettings.Textos.VALOR,
                SecondaryLabel = ContadorHelper.MinutosToStringFormateado(((AnotacionContadorDetalle)anotacion).Valor, (eFormatoHorario)((AnotacionContadorDetalle)anotacion).ConceptoFormato.Value)
            }, typeof(SMLinearTextCell)));
            return itemGroupViewModel;
        }

        #endregion
    }
}
