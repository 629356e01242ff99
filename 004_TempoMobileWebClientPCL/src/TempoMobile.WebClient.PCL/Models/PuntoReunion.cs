/*
 * Holds a string Id, a name and an optional count of pending confirmations.
 */
namespace TempoMobile.WebClient.PCL.Models
{
    public class PuntoReunion
    {
        public string Id { get; set; }

        public string Nombre { get; set; }

        public int? PendientesConfirmacion { get; set; }
    }
}
