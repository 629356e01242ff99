/*
 * Combines camera access and storage write access into one permission, so photo capture needs a
 * single grant check. Each member queries the camera first and then SMPermisoLecturaEscritura,
 * which Xamarin.Essentials instantiates and which in turn delegates to StorageWrite.
 */
using System;
using System.Threading.Tasks;
using TempoMobile.Core.Attributes;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;

namespace TempoMobile.Core.PermisosDispositivo
{
    [TraducePermiso("ap_PERMISOS_Camara", "ap_PERMISOS_Camara_MORE_INFO", "Cámara", "La cámara del dispositivo se utiliza únicamente para realizar una foto, se guardará adjunta a la acción que este realizando. No se utiliza en ninguna otra circunstancia")]
    public class SMPermisoPickImageCamera : Xamarin.Essentials.Permissions.BasePermission
    {
        public override async Task<PermissionStatus> CheckStatusAsync()
        {
            var permisoCamara = await Permissions.CheckStatusAsync<Camera>();
            var permisoLecturaEscritura = await Permissions.CheckStatusAsync<SMPermisoLecturaEscritura>();

            // Granted only when both are granted; otherwise the camera status wins if it is not
            // granted, else the storage status. Example: camera Granted and storage Denied returns
            // Denied from the storage check.
            if (permisoCamara == PermissionStatus.Granted && permisoLecturaEscritura == PermissionStatus.Granted)
            {
                return PermissionStatus.Granted;
            }

            if (permisoCamara != PermissionStatus.Granted)
            {
                return permisoCamara;
            }

            return permisoLecturaEscritura;
        }

        public override void EnsureDeclared()
        {
        }

        public override async Task<PermissionStatus> RequestAsync()
        {
            // Both prompts are requested in turn even when the camera is refused, so the user may
            // still see the storage prompt.
            var permisoCamara = await Permissions.RequestAsync<Camera>();
            var permisoLecturaEscritura = await Permissions.RequestAsync<SMPermisoLecturaEscritura>();

            if (permisoCamara == PermissionStatus.Granted && permisoLecturaEscritura == PermissionStatus.Granted)
            {
                return PermissionStatus.Granted;
            }

            if (permisoCamara != PermissionStatus.Granted)
            {
                return permisoCamara;
            }

            return permisoLecturaEscritura;
        }

        public override bool ShouldShowRationale()
        {
            var permisoCamara = Permissions.ShouldShowRationale<Camera>();
            var permisoLecturaEscritura = Permissions.ShouldShowRationale<SMPermisoLecturaEscritura>();

            // True when either part warrants an explanation.
            if (permisoCamara || permisoLecturaEscritura)
            {
                return true;
            }

            return false;
         }
    }
}
