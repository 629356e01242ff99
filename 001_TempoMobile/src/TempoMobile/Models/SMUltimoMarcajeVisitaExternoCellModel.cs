using System.Windows.Input;

namespace TempoMobile.Models
{
    /// <summary>
    /// Base for SMUltimoMarcajeCellPersonaModel. No property notifies on set, so fill every value
    /// before binding.
    /// </summary>
    public class SMUltimoMarcajeVisitaExternoCellModel : BaseCellModel
    {
        public string MainLabel { get; set; }
        public string TerminalMainLabel { get; set; }
        public string TerminalSecondaryLabel { get; set; }
        public bool ImageGeoVisibility { get; set; }
        public ICommand ClickCommand { get; set; }

        public SMUltimoMarcajeVisitaExternoCellModel(string identificador) : base(identificador)
        {
        }
    }
}
