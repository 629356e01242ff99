/*
 * Holds a team member for display, with a bindable photo, a full name built by PersonasHelper and
 * a presence color; through IPersona it can be sorted by name.
 */
using FenveRix.ViewModels;
using TempoMobile.Helpers;
using TempoMobile.Styles;
using Xamarin.Forms;

namespace TempoMobile.Models.Equipo
{
    public class Persona : BindableModel, IPersona
    {
        /// <summary>
        /// Only Image raises change notifications; the other properties are plain auto-properties,
        /// and the computed CompleteName and StateColor are never re-announced, so later changes to
        /// them do not refresh bindings.
        /// </summary>
        private ImageSource _image;

        public int Id { get; set; }
        public int? UsuarioId { get; set; }
        public string Nombre { get; set; }
        public string Apellidos { get; set; }
        public string Comentario { get; set; }
        public string Departamento { get; set; }
        public int EstadoDePresencia { get; set; }
        public bool TieneFoto { get; set; }
        public bool IsEquipo { get; set; }
        public byte[] Stream { get; set; }

        public ImageSource Image
        {
            get { return _image; }
            set { SetProperty(ref _image, value); }
        }

        public string CompleteName => PersonasHelper.GetNombreCompleto(Nombre, Apellidos);

        /// <summary>
        /// Color del estado de presencia: presente (1) el de entrada, ausente el de salida.
        /// </summary>
        public Color StateColor => EstadoDePresencia == 1 ? Colors.InColor : Colors.OutColor;
    }
}
