/*
 * Holds two strings, Clave and Valor, as a simple pair.
 */
namespace TempoMobile.WebClient.PCL.Models
{
    public class ConfiguracionApp
    {
        public string Clave { get; set; }
        public string Valor { get; set; }
    }
}
