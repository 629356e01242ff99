/*
 * Holds the data of one list cell for the FenveRix IItemCell contract: an identifier set by the
 * constructor, plus MainLabel, SecondaryLabel and RangoFechas texts assigned afterwards.
 */
using FenveRix.Behaviors;
using Xamarin.Forms;

namespace TempoMobile.Models
{
    public class SMIncidenciaCellModel : FenveRix.Behaviors.IItemCell
    {
        public string Identificador { get; set; }

        public string MainLabel { get; set; }

        public string SecondaryLabel { get; set; }

        public string RangoFechas { get; set; }

        public SMIncidenciaCellModel(string identificador)
        {
            Identificador = identificador;
        }
    }
}
