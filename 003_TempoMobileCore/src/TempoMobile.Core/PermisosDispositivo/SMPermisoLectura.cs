/*
 * Wraps storage read access as an app permission type whose check, request and rationale calls
 * each delegate to the built-in StorageRead permission; the attribute pairs text keys with Spanish
 * explanations of its use.
 */
using System;
using System.Threading.Tasks;
using TempoMobile.Core.Attributes;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;

namespace TempoMobile.Core.PermisosDispositivo
{
    [TraducePermiso("ap_PERMISOS_Leer_el_almacenamiento_Android", "ap_PERMISOS_Leer_el_almacenamiento_Android_MORE_INFO", "Leer el almacenamiento", "La lectura de almacenamiento se utiliza únicamente para obtener una imagen o fichero, dependiendo de la accion que este realizando. No se utiliza en ninguna otra circunstancia")]
    public class SMPermisoLectura : BasePermission
    {
        public override async Task<PermissionStatus> CheckStatusAsync()
        {
            return await Permissions.CheckStatusAsync<StorageRead>();
        }

        public override void EnsureDeclared()
        {
        }

        /// <summary>
        /// Returns whatever status the platform request yields, including Denied, without retrying.
        /// </summary>
        public override async Task<PermissionStatus> RequestAsync()
        {
            return await Permissions.RequestAsync<StorageRead>();
        }

        public override bool ShouldShowRationale()
        {
            return Permissions.ShouldShowRationale<StorageRead>();
        }
    }
}
