/*
 * Static image checks and conversions for picked MediaFile objects. The file is read fully into
 * memory and its leading bytes are matched against a header table to find an allowed extension.
 * Its length can be checked against a 4 MB limit, and the bytes can be turned into an ImageSource
 * or Base64 and back.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace FenveRix.Helpers
{
    public static class ImageHelper
    {
        #region Fields
        // Indicamos la cabecera de los ficheros permitidos.
        static Dictionary<byte[], string> _numeroMagicosExtensionesPermitidas = new Dictionary<byte[], string>
        {
            { new byte[] { 0xFF, 0xD8 }, ".JPG" },
            { new byte[] { 0x89, 0x50, 0x4E, 0x47 }, ".PNG" },
            { new byte[] { 0x47, 0x49, 0x46, 0x38 }, ".GIF" },
            { new byte[] { 0x00, 0x00, 0x01, 0x00 }, ".ICO" },
            { new byte[] { 0x42, 0x4D }, ".BMP" },
        };

        #endregion

        #region Constantes

        /// <summary>
        /// 4194304 = 4 × 1024 × 1024 bytes; a stream of exactly this length still passes
        /// ComprobarMaxSize.
        /// </summary>
        public const long IMAGEN_MAX_SIZE = 4194304; //4MB

        #endregion

        #region Public methods
        public static bool ComprobarMaxSize(MediaFile mediaFile)
        {
            return mediaFile.GetStream().Length <= IMAGEN_MAX_SIZE;
        }//Metodo

        public static string ObtenerExtensionReal(MediaFile mediaFile)
        {
            string extensionPermitida = null;
            byte[] imagenBytes = ObtenerBytes(mediaFile);
            if (imagenBytes != null)
            {
                foreach (var extPermitida in _numeroMagicosExtensionesPermitidas)
                {
                    // Each key is compared with the same number of leading bytes. A file shorter
                    // than the key gives a shorter prefix, which SequenceEqual rejects. The first
                    // matching entry sets the extension, and null is returned when none matches or
                    // mediaFile is null.
                    int length = extPermitida.Key.Length;

                    byte[] imagenCabecera = imagenBytes.Take(length).ToArray();

                    if (extPermitida.Key.SequenceEqual(imagenCabecera))
                    {
                        extensionPermitida = extPermitida.Value;
                        break;
                    }//if
                }//for
            }//if

            return extensionPermitida;
        }//Metodo
        public static bool ComprobarExtensionValida(MediaFile mediaFile)
        {
            var result = ObtenerExtensionReal(mediaFile);
            return !string.IsNullOrEmpty(result);
        }//Metodo
        public static byte[] ObtenerBytes(MediaFile imagenMediaFile)
        {
            if (imagenMediaFile == null) return null;
            Stream s = imagenMediaFile.GetStream();
            byte[] bytes = new byte[s.Length];
            s.Read(bytes, 0, (int)s.Length);
            return bytes;
        }//Metodo
        public static ImageSource ObtenerImageSource(byte[] bytes)
        {
            if (bytes == null) return null;
            // FromStream takes a factory, so each load gets a new MemoryStream over the same array
            // and the source can be read more than once.
            return ImageSource.FromStream(() => new MemoryStream(bytes));
        }//Metodo

        #region Compresion

        #region Base64
        public static string ConvertirImagenEnBase64(MediaFile imagenMediaFile)
        {
            // A null file, null stream or zero length each return null before any bytes are read.
            if (imagenMediaFile == null || imagenMediaFile.GetStream() == null || imagenMediaFile.GetStream().Length == 0)
            {
                return null;
            }//if

            byte[] bytes = ObtenerBytes(imagenMediaFile);

            return ConvertirImagenEnBase64(bytes);
        }//Metodo
        public static string ConvertirImagenEnBase64(byte[] bytes)
        {
            if (bytes.Length == 0)
                return null;

            return System.Convert.ToBase64String(bytes);
        }//Metodo

        public static byte[] ConvertirBase64EnByteArray(string base64Image) {
            if (string.IsNullOrEmpty(base64Image)) {
                return null;
            }

            // Convert.FromBase64String throws FormatException on text that is not valid Base64;
            // only null or empty input returns null.
            var prueba =  System.Convert.FromBase64String(base64Image);
            return prueba;
        }//Metodo

        #endregion

        #endregion
        #endregion

    }//Class
}//Namespace
