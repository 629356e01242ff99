/*
 * Holds the data for a cell with a main label, an image, a disclosure flag and a command, keyed by
 * an identifier.
 */
using System.Windows.Input;
using FenveRix.Behaviors;
using Xamarin.Forms;

namespace TempoMobile.Models
{
    public class SMLinearTextCellAndImageModel : IItemCell
    {
        public string Identificador { get; set; }
        public string MainLabel { get; set; }
        public ImageSource ImageSource { get; set; }
        public bool DisclosureVisibility { get; set; }
        /// <summary>
        /// The model only stores this command and never runs it.
        /// </summary>
        public ICommand ClickCommand { get; set; }

        public SMLinearTextCellAndImageModel(string identificador)
        {
            Identificador = identificador;
        }

    }
}
