using FenveRix.ViewModels;

namespace TempoMobile.ViewModels
{
    /// <summary>
    /// Página vacía: se muestra cuando el usuario no tiene ninguna opción de menú, y durante el logout.
    /// </summary>
    public class EmptyPageVM : ViewModelBase
    {
    }
}
