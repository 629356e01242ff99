namespace TempoMobile.Models.PersonasPresentes
{
    public class PuntoReunion
    {
        public string Id { get; set; }
        public string Nombre { get; set; }
        public int? PendientesConfirmacion { get; set; }

        /// <summary>
        /// Icono de la celda: el del punto si no lleva confirmaciones; si no, el de pendientes con su número o el de todos confirmados.
        /// </summary>
        public bool IsVisibleIconPuntoReunion => !PendientesConfirmacion.HasValue;
        public bool ShowIconoPendiente => PendientesConfirmacion > 0;
        public bool IsVisibleNumeroPendiente => PendientesConfirmacion > 0;
        public int? NumeroPendiente => PendientesConfirmacion;
        public bool ShowIconoConfirmados => PendientesConfirmacion == 0;
    }
}
