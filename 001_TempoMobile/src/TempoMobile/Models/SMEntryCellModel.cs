/*
 * Holds the data for an entry cell: an identifier set by the constructor, plus a label and a text.
 */
using FenveRix.Behaviors;

namespace TempoMobile.Models
{
    public class SMEntryCellModel : IItemCell
    {
        public string Identificador { get; set; }
        public string Label { get; set; }
        public string Text { get; set; }

        public SMEntryCellModel(string identificador)
        {
            Identificador = identificador;
        }

    }
}
