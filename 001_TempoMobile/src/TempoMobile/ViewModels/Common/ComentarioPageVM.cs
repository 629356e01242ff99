/*
 * Holds one comment's text for a page whose title is set at construction to the localized comment
 * label.
 */
using FenveRix.ViewModels;
using TempoMobile.Core;

namespace TempoMobile.ViewModels.Common
{
    public class ComentarioPageVM : ViewModelBase
    {
        private string _comentario;

        public string Comentario
        {
            get => _comentario;
            set => this.SetProperty(ref _comentario, value);
        }

        public ComentarioPageVM() : base()
        {
            this.Title = TMSettings.Textos.COMENTARIO;
        }
    }
}
