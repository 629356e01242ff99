/*
 * Holds a position as longitude and latitude doubles, with an integer precision and an address
 * string.
 */
namespace TempoMobile.WebClient.PCL.Models
{
    public class GeoLocalizacionModel
    {
        public double Longitud { get; set; }
        public double Latitud { get; set; }
        public int Precision { get; set; }
        public string Direccion { get; set; }
    }
}
