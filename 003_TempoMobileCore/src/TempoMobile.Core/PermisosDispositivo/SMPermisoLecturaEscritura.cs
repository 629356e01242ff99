/*
 * Wraps storage write access as an app permission type whose check, request and rationale calls
 * each delegate to the built-in StorageWrite permission. The camera permission composes this type,
 * so changing it changes what photo capture asks for.
 */
using System;
using System.Threading.Tasks;
using TempoMobile.Core.Attributes;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;

namespace TempoMobile.Core.PermisosDispositivo
{
    [TraducePermiso("ap_PERMISOS_Leer_Guardar", "ap_PERMISOS_Leer_Guardar_el_almacenamiento_Android_MORE_INFO", "Leer y guardar", "La lectura y guardado se utiliza únicamente para leer/guardar una imagen o fichero, dependiendo de la accion que este realizando. No se utiliza en ninguna otra circunstancia")]
    public class SMPermisoLecturaEscritura : BasePermission
    {
        public override async Task<PermissionStatus> CheckStatusAsync()
        {
            return await Permissions.CheckStatusAsync<StorageWrite>();
        }

        /// <summary>
        /// Empty: no declaration check is done in this class.
        /// </summary>
        public override void EnsureDeclared()
        {
        }

        public override async Task<PermissionStatus> RequestAsync()
        {
            return (await Permissions.RequestAsync<StorageWrite>());
        }

        public override bool ShouldShowRationale()
        {
            return Permissions.ShouldShowRationale<StorageWrite>();
        }
    }
}
