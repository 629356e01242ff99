/*
 * Holds a text Valor under a string Id for a given Cultura, plus an internal integer id.
 */
namespace TempoMobile.WebClient.PCL.Models
{
    public class Texto
    {
        public int IdInterno { get; set; }

        public string Id { get; set; }

        public string Valor { get; set; }

        public string Cultura { get; set; }
    }
}
