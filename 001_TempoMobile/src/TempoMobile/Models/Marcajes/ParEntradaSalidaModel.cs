/*
 * One row of a day: an entry and its exit, either possibly a gap.
 */
namespace TempoMobile.Models.Marcajes
{
    public class ParEntradaSalidaModel
    {
        public MarcajeModel Entrada { get; set; }
        public MarcajeModel Salida { get; set; }
    }
}
