namespace TempoMobile.Models.PersonasPresentes
{
    public class PuntoReunion
    {
        public string Id { get; set; }
        public string Nombre { get; set; }
        public int? PendientesConfirmacion { get; set; }
    }
}
