/*
 * Xamarin.Forms list cell whose view content comes from its XAML markup.
 */
using Xamarin.Forms;

namespace TempoMobile.Views.Anotaciones
{
    public partial class FiltroAnotacionesCell : ViewCell
    {
        public FiltroAnotacionesCell ()
        {
            // Loads the XAML-defined views; without this call the cell stays empty.
            InitializeComponent ();
        }
    }
}
