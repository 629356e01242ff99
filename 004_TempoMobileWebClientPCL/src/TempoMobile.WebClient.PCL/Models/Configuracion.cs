/*
 * Holds an integer Id paired with a string Valor.
 */
namespace TempoMobile.WebClient.PCL.Models
{
    public class Configuracion
    {
        public int Id { get; set; }

        public string Valor { get; set; }
    }
}
