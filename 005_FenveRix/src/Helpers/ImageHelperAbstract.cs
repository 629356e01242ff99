/*
 * Base for platform image helpers. It holds the shared logic for header-byte validation,
 * conversions between bytes, ImageSource and Base64, compression and file saving, while subclasses
 * supply the platform parts through the abstract members. Compression calls ComprimirPorPlataforma
 * repeatedly until the data fits the requested size and, if any pass ran, writes the result beside
 * the original through GuardarComo. Save takes its directory from GetImagesPath, and SaveAndOpen
 * hands the written path to Open.
 */
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FenveRix.Helpers {

    public abstract class ImageHelperAbstract : IImageHelper {

        #region Fields
        // Indicamos la cabecera de los ficheros permitidos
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
        const long _MIN_IMAGE_SIZE_TO_COMPRESS = 2097152; // 2MB
        /// <summary>
        /// 2097152 = 2 × 1024 × 1024 bytes; this serves both as the default compression target and
        /// as the limit in ComprobarMaxSize.
        /// </summary>
        public long MIN_IMAGE_SIZE_TO_COMPRESS => _MIN_IMAGE_SIZE_TO_COMPRESS;

        #endregion

        #region Public methods

        /// <summary>
        /// Valida un fichero de tipo MediaFile
        /// </summary>
        public bool ValidarImagen(MediaFile mediaFile, out string codigoMensajeValidacion) {
            codigoMensajeValidacion = null;

            var extensionValida = ComprobarExtensionValida(mediaFile);
            // The code is left null when the extension is recognised.
            if(!extensionValida) { codigoMensajeValidacion = "ap_MSG_IMAGEN_INVALIDA_TEXT"; }

            return extensionValida;


        }//Metodo

        public bool ComprobarMaxSize(MediaFile mediaFile) {
            // Uses the 2 MB compression threshold as the limit, so a 3,000,000-byte file gives
            // false and a 2,000,000-byte one gives true.
            return mediaFile.GetStream().Length <= MIN_IMAGE_SIZE_TO_COMPRESS;
        }//Metodo

        public string ObtenerExtensionReal(MediaFile mediaFile) {
            string extensionPermitida = null;
            byte[] imagenBytes = ObtenerBytes(mediaFile);
            if (imagenBytes != null) {
                // Same header matching as ImageHelper: each key is compared with the same-length
                // prefix of the file, the first match wins, and null means no match.
                foreach (var extPermitida in _numeroMagicosExtensionesPermitidas) {
                    int length = extPermitida.Key.Length;

                    byte[] imagenCabecera = imagenBytes.Take(length).ToArray();

                    if (extPermitida.Key.SequenceEqual(imagenCabecera)) {
                        extensionPermitida = extPermitida.Value;
                        break;
                    }
                }//for
            }//if

            return extensionPermitida;
        }//Metodo

        public bool ComprobarExtensionValida(MediaFile mediaFile) {
            var result = ObtenerExtensionReal(mediaFile);
            return !string.IsNullOrEmpty(result);
        }//Metodo

        public byte[] ObtenerBytes(MediaFile imagenMediaFile) {
            if (imagenMediaFile == null) return null;
            Stream s = imagenMediaFile.GetStream();
            byte[] bytes = new byte[s.Length];
            s.Read(bytes, 0, (int)s.Length);
            return bytes;
        }//Metodo

        public ImageSource ObtenerImageSource(byte[] bytes) {
            if (bytes == null) return null;
            return ImageSource.FromStream(() => new MemoryStream(bytes));
        }//Metodo

        public async Task<MediaFile> ObtenerImageSourceComprimido(MediaFile imagenMediaFile) {
            // A file already within 2 MB comes back uncompressed under its original path.
            return await Comprimir(imagenMediaFile, MIN_IMAGE_SIZE_TO_COMPRESS);
        }//Metodo

        public async Task<MediaFile> ObtenerThumbnail(MediaFile imagenMediaFile, long size) {
            return await Comprimir(imagenMediaFile, size);
        }//Metodo

        public ImageSource ConvertirAImageSource(byte[] bytes) {
            return ImageSource.FromStream(() => new MemoryStream(bytes));
        }//Metodo

        #region Base64

        public string ConvertirImagenEnBase64(MediaFile imagenMediaFile) {
            if (imagenMediaFile == null || imagenMediaFile.GetStream() == null || imagenMediaFile.GetStream().Length == 0) {
                return null;
            }//if

            byte[] bytes = ObtenerBytes(imagenMediaFile);
            return ConvertirImagenEnBase64(bytes);
        }//Metodo

        public string ConvertirImagenEnBase64(byte[] bytes) {
            if (bytes.Length == 0)
                return null;

            return System.Convert.ToBase64String(bytes);
        }//Metodo

        public byte[] ConvertirBase64EnByteArray(string base64Image) {
            if (string.IsNullOrEmpty(base64Image)) {
                return null;
            }

            var prueba = System.Convert.FromBase64String(base64Image);
            return prueba;
        }//Metodo

        #endregion

        #region Compression

        /// <summary>
        /// Reads the whole file, then replaces the bytes with the platform output pass after pass
        /// while they exceed size. A file already within size is never passed to
        /// ComprimirPorPlataforma.
        /// </summary>
        public async Task<MediaFile> Comprimir(MediaFile imagenMediaFile, long size) {
            bool comprimido = false;

            var path = imagenMediaFile.Path;
            var bytes = ObtenerBytes(imagenMediaFile);

            while (bytes.Length > size) {
                comprimido = true;

                var bytes2 = await ComprimirPorPlataforma(bytes);
                bytes = bytes2;
            }

            // Only compressed data is written to disk; otherwise the returned MediaFile keeps the
            // original path.
            if (comprimido) {
                path = ObtenerPathPataArchivoComprimido(imagenMediaFile.Path);
                GuardarComo(path, bytes);
            }

            // The factory builds a new MemoryStream over the final bytes on each call, so the
            // returned file can be read repeatedly without touching disk.
            var mediafile = new MediaFile(path, () => new MemoryStream(bytes));
            return mediafile;
        }

        /// <summary>
        /// Cambia la ruta del path original por la del path resultado
        /// </summary>
        protected string ObtenerPathPataArchivoComprimido(string path) {
            var filename = System.IO.Path.GetFileNameWithoutExtension(path);
            var extension = System.IO.Path.GetExtension(path);
            var directoryPath = System.IO.Path.GetDirectoryName(path);

            // Example: "/data/img/photo.jpg" gives "/data/img/photo_compressed.jpg". A bare file
            // name has an empty directory, so the result starts with the slash.
            var imageFilenameCompressed = string.Format("{0}{1}", filename, "_compressed");

            var pathcomprimidoFilename = string.Format("{0}/{1}{2}", directoryPath, imageFilenameCompressed, extension);
            return pathcomprimidoFilename;
        }//Metodo

        protected double ObtenerEscala(int originalHeigth, int destinationHeigth) {
            // Ratio of destination to original height, e.g. 1000 and 250 give 0.25. The division
            // is in double, so an original height of 0 gives infinity, or NaN if both are 0,
            // instead of an exception.
            var scale = (double)destinationHeigth / (double)originalHeigth;
            return scale;
        }//Metodo

        #endregion

        #endregion

        #region Guardar archivo

        /// <summary>
        /// The file is saved synchronously before the platform Open task is returned.
        /// </summary>
        public Task<string> SaveAndOpen(string fileName, byte[] data) {
            string filePath = Save(fileName, data);
            return Open(filePath);
        }
        public abstract Task<byte[]> Redimensionar(byte[] bytes, int height);
        public abstract void Eliminar(string path);
        protected abstract Task<byte[]> ComprimirPorPlataforma(byte[] bytes);
        protected abstract void GuardarComo(string path, byte[] bytes);
        protected abstract string GetImagesPath(string fileName);

        public abstract Task<string> Open(string fullPathName);

        public string Save(string fileName, byte[] data) {
            // The directory is created when missing, and any file already at the full path is
            // deleted before the bytes are written.
            string filePath = GetImagesPath(fileName);

            if (!Directory.Exists(filePath))
                Directory.CreateDirectory(filePath);

            string fullPathName = Path.Combine(filePath, fileName);
            if (File.Exists(fullPathName))
                File.Delete(fullPathName);

            File.WriteAllBytes(fullPathName, data);

            return fullPathName;
        }

        #endregion Guardar archivo

    }//Class
}//Namespace
