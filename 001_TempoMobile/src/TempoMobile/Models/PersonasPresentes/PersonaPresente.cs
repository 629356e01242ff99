/*
 * Holds a person at a meeting point, with a bindable photo and a full name from PersonasHelper;
 * the cell commands publish this object through MessagingCenter for the page to act on.
 */
using System.Windows.Input;
using FenveRix.ViewModels;
using TempoMobile.Helpers;
using TempoMobile.WebClient.PCL.Enumerations;
using Xamarin.Forms;

namespace TempoMobile.Models.PersonasPresentes
{
    public class PersonaPresente : BindableModel, IPersonaPresente
    {
        /// <summary>
        /// Only Image notifies bindings when set; the other properties are plain auto-properties.
        /// </summary>
        private ImageSource _image;

        public int Id { get; set; }
        public int? UsuarioId { get; set; }
        public string Nombre { get; set; }
        public string Apellidos { get; set; }
        public string Departamento { get; set; }
        public eTipoPersona TipoPersona { get; set; }
        public bool TieneFoto { get; set; }
        public byte[] Stream { get; set; }

        public ImageSource Image
        {
            get { return _image; }
            set { SetProperty(ref _image, value); }
        }

        public string CompleteName => PersonasHelper.GetNombreCompleto(Nombre, Apellidos);

        /// <summary>
        /// Acciones de la celda: confirmar la persona o devolverla a pendiente (las atiende la página de personas presentes).
        /// </summary>
        public ICommand ConfirmCommand => new Command(() => MessagingCenter.Send(this, "MarkAsConfirmed"));
        /// <summary>
        /// Each read of a command property builds a new Command; the sender type is
        /// PersonaPresente, so subscribers must register for that type to receive either message.
        /// </summary>
        public ICommand PendienteCommand => new Command(() => MessagingCenter.Send(this, "MarkAsPending"));
    }
}
