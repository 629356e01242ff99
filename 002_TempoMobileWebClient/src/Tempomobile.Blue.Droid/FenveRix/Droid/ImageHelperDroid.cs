/*
 * Android image helper built on SkiaSharp. Redimensionar and ComprimirPorPlataforma both decode
 * the bytes and pass them to Codificar, which scales both sides by the same factor and re-encodes
 * the result as JPEG at quality 80. The remaining members write and delete files, return the app
 * data folder, and open a file with the system through Xamarin.Essentials.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using FenveRix.Helpers;
using SkiaSharp;
using Xamarin.Essentials;

namespace FenveRix.Droid
{
    /// <summary>
    /// Imágenes y ficheros en Android: redimensionado y compresión (SkiaSharp), guardado en la carpeta de datos
    /// de la aplicación y apertura con la aplicación del sistema.
    /// </summary>
    public class ImageHelperDroid : ImageHelperAbstract
    {
        #region Constantes
        const int _CALIDAD_JPEG = 80;
        /// <summary>
        /// Factor applied to each side, not to the area: for example, 1000x800 becomes 750x600.
        /// </summary>
        const float _ESCALA_COMPRESION = 0.75f;

        #endregion

        #region ImageHelperAbstract

        public override Task<byte[]> Redimensionar(byte[] bytes, int height)
        {
            using (var original = SKBitmap.Decode(bytes))
            {
                var escala = ObtenerEscala(original.Height, height);
                // All the work happens synchronously on the caller's thread, and the returned task
                // is already complete.
                return Task.FromResult(Codificar(original, escala));
            }
        }

        public override void Eliminar(string path)
        {
            // If the file does not exist, nothing happens and no exception is thrown.
            if (File.Exists(path))
                File.Delete(path);
        }

        protected override Task<byte[]> ComprimirPorPlataforma(byte[] bytes)
        {
            using (var original = SKBitmap.Decode(bytes))
            {
                // Always 75% of each side, whatever the input size, so the aspect ratio is kept.
                return Task.FromResult(Codificar(original, _ESCALA_COMPRESION));
            }
        }

        protected override void GuardarComo(string path, byte[] bytes)
        {
            // Replaces any existing file at the path.
            File.WriteAllBytes(path, bytes);
        }

        protected override string GetImagesPath(string fileName)
        {
            // The fileName argument is ignored; the result is always the app data folder, not a
            // file path.
            return FileSystem.AppDataDirectory;
        }

        public override async Task<string> Open(string fullPathName)
        {
            await Launcher.OpenAsync(new OpenFileRequest { File = new ReadOnlyFile(fullPathName) });
            // Returns the same path it was given once the launch request completes.
            return fullPathName;
        }

        #endregion

        #region Private methods

        static byte[] Codificar(SKBitmap original, double escala)
        {
            // Each side is truncated toward zero but never drops below 1 pixel. For example, a 3x2
            // image at 0.25 gives 0.75 and 0.5, which both truncate to 0, so the result is 1x1.
            var info = new SKImageInfo(Math.Max(1, (int)(original.Width * escala)), Math.Max(1, (int)(original.Height * escala)));
            using (var redimensionada = original.Resize(info, new SKSamplingOptions(SKFilterMode.Linear)))
            using (var imagen = SKImage.FromBitmap(redimensionada))
            using (var datos = imagen.Encode(SKEncodedImageFormat.Jpeg, _CALIDAD_JPEG))
            {
                // The encoded bytes are copied to an array before the using blocks dispose the
                // Skia objects.
                return datos.ToArray();
            }
        }

        #endregion
    }
}
