/*
 * Models the detailed type 1 clock annotation with pass direction, persistence time and history.
 * Unlike MarcajeEtempo, its Aplicacion is stored as assigned and starts at the enum's zero value.
 */
using System;

namespace TempoMobile.WebClient.PCL.Models
{
    public class MarcajeEtempoDetalle : BaseAnotacionDetalle
    {

        public int SentidoPaso { get; set; }
        public DateTime? PersistidoEn { get; set; }

        public override int TipoAnotacion => 1;

        public override Enumerations.eAplicacion Aplicacion { get; set; }

        public override IAnotacion ShallowCopy()
        {
            return (MarcajeEtempoDetalle)MemberwiseClone();
        }

    }
}
