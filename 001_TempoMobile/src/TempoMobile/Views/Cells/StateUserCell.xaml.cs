/*
 * Code-behind for a XAML-defined cell; its constructor only loads the compiled markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TempoMobile.Views.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StateUserCell : ViewCell
    {
        public StateUserCell()
        {
            InitializeComponent();
        }
    }
}
