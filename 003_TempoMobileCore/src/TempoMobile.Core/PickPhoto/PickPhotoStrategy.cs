/*
 * Dispatches a photo request to the camera or gallery picker by PickPhotoType, using one shared
 * instance of each.
 */
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TempoMobile.Core.CrashReporting;

namespace TempoMobile.Core.PickPhoto
{
    public class PickPhotoStrategy : IPickPhotoStrategy
    {
        private static Dictionary<PickPhotoType, IPickPhoto> _map;

        /// <summary>
        /// Runs once, before first use, so both pickers, and with them the container lookup in
        /// their base constructor, are created then.
        /// </summary>
        static PickPhotoStrategy()
        {
            _map = new Dictionary<PickPhotoType, IPickPhoto>();
            _map.Add(PickPhotoType.Camara, new PickImagenCamara());
            _map.Add(PickPhotoType.Galeria, new PickImagenGaleria());
        }

        public async Task<MediaFile> GetMediaFile(PickPhotoType pickPhotoChoise, CameraDevice camera)
        {
            MediaFile file = null;
            if (_map.ContainsKey(pickPhotoChoise))
            {
                file = await _map[pickPhotoChoise].GetMediaFile(camera);
            }
            else
            {
                // An unmapped type is reported, not thrown, and null is returned; the report lists
                // the current keys, e.g. "Camara,Galeria".
                CrashReport.Instance.Send(new KeyNotFoundException(), new Dictionary<string, string>() { { "Where", "PickPhotoStrategy: GetMediaFile" }, { "Key searched", pickPhotoChoise.ToString() }, {"Keys in dictionary", string.Join(",", _map.Keys) } });
            }


            return file;
        }
    }
}
