/*
 * Holds an integer Id with a Nombre string.
 */
namespace TempoMobile.WebClient.PCL.Models
{
    public class SentidoDePaso
    {
        public int Id { get; set; }

        public string Nombre { get; set; }
    }
}
