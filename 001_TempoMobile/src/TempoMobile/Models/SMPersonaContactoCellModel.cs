using System.Windows.Input;

namespace TempoMobile.Models
{
    /// <summary>
    /// No property here calls OnPropertyChanged, so every value must be set before the cell is
    /// bound.
    /// </summary>
    public class SMPersonaContactoCellModel : BaseCellModel
    {
        public string NombreCompleto { get; set; }
        public string Telefono { get; set; }
        public ICommand ClickCommand { get; set; }

        public SMPersonaContactoCellModel(string identificador) : base(identificador)
        {
        }
    }
}
