/*
 * Models a type 1 clock annotation with a pass direction and a persistence time; its Aplicacion
 * always reads as eTempo, whatever is assigned.
 */
using System;
using TempoMobile.WebClient.PCL.Enumerations;

namespace TempoMobile.WebClient.PCL.Models
{
    public class MarcajeEtempo : BaseAnotacion
    {
        public int SentidoPaso { get; set; }
        public DateTime? PersistidoEn { get; set; }

        public override int TipoAnotacion => 1;

        private eAplicacion _aplicacion;
        public override eAplicacion Aplicacion
        {
            get => eAplicacion.eTempo;
            set => _aplicacion = eAplicacion.eTempo;
        }

        public override IAnotacion ShallowCopy()
        {
            // The shallow copy shares Documento and strings with the original.
            return (MarcajeEtempo)MemberwiseClone();
        }
    }
}
