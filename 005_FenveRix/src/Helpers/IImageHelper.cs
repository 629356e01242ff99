using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace FenveRix.Helpers
{
    public interface IImageHelper
    {
        /// <summary>
        /// The out parameter carries a validation message code for the caller when the image is
        /// rejected.
        /// </summary>
        bool ValidarImagen(MediaFile mediaFile, out string codigoMensajeValidacion);

        byte[] ObtenerBytes(MediaFile imagenMediaFile);

        ImageSource ObtenerImageSource(byte[] bytes);

        Task<MediaFile> ObtenerImageSourceComprimido(MediaFile imagenMediaFile);

        Task<byte[]> Redimensionar(byte[] bytes, int height);

        void Eliminar(string path);

        Task<string> SaveAndOpen(string fileName, byte[] data);
    }
}
