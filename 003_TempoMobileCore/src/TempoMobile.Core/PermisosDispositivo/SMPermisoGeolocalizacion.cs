/*
 * Exposes location-while-in-use access as its own Xamarin.Essentials permission type, so callers
 * can check, request or ask about rationale through this class. Each call delegates to the
 * built-in LocationWhenInUse permission. The attribute pairs text keys with Spanish explanations
 * of when location is used.
 */
using System;
using System.Threading.Tasks;
using TempoMobile.Core.Attributes;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;

namespace TempoMobile.Core.PermisosDispositivo
{
    [TraducePermiso("ap_PERMISOS_Geolocalización_mientras_la_aplicacion_este_en_uso", "ap_PERMISO_Geolocalizacion_Aplicacion_En_Uso_MORE_INFO", "Geolocalización mientras la aplicación este en uso.", "La geolocalización se utiliza únicamente al pulsar sobre entrada/salida para adjuntarla al marcaje. No se utiliza en ninguna otra circunstancia. Existe un permiso administrado desde eTempo, para realizar marcajes sin geolocalización. Contacte con RRHH si desea desactivarlo")]
    public class SMPermisoGeolocalizacion : BasePermission
    {
        public override async Task<PermissionStatus> CheckStatusAsync()
        {
            return await Permissions.CheckStatusAsync<LocationWhenInUse>();
        }

        /// <summary>
        /// Left empty, so this type runs no declaration check of its own.
        /// </summary>
        public override void EnsureDeclared()
        {
        }

        public override async Task<PermissionStatus> RequestAsync()
        {
            return await Permissions.RequestAsync<LocationWhenInUse>();
        }

        public override bool ShouldShowRationale()
        {
            return Permissions.ShouldShowRationale<LocationWhenInUse>();
        }
    }
}
