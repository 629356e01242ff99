/*
 * Checks a Xamarin.Essentials permission and, depending on its status and the platform, requests
 * it, asks the user to confirm first, or tells them to enable it in iOS settings. The permission
 * type must carry TraducePermisoAttribute. Both private helpers read it by reflection to get the
 * localized name and extra text from Textos, falling back to the attribute's defaults. Those
 * helpers run before the status check, so a type without the attribute throws
 * NotImplementedException before anything is shown.
 */
using Acr.UserDialogs;
using System.Reflection;
using System.Threading.Tasks;
using TempoMobile.Core.Attributes;
using TempoMobile.Core.CrashReporting;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;
using static TempoMobile.Core.TMSettings;

namespace TempoMobile.Core.Helpers
{
    public static class DevicePermissionsManager
    {
        /// <summary>
        /// Returns true at once when the permission is already granted. Otherwise the branches are
        /// tried in order: iOS Unknown and non-iOS Disabled request once and return the result; iOS
        /// Denied only shows an alert and returns false without requesting; on Android, when a
        /// rationale is due, the user must confirm and Cancel returns false. Every other case, and
        /// Android after confirmation, falls through to the final request. Requests in the first
        /// two branches sit outside the try, so their exceptions reach the caller.
        /// </summary>
        public static async Task<bool> GrantPermissionsAsync<TPermission>() where TPermission : BasePermission, new()
        {
            string tipoPermisoTraduccido = await ObtenerNombreTraduccionPermiso<TPermission>();
            string tipoPermisoMasInfoTraduccido = await ObtenerMasInformacionTraduccionPermiso<TPermission>();

            PermissionStatus status = await Permissions.CheckStatusAsync<TPermission>();

            if (status != PermissionStatus.Granted)
            {
                if (status == PermissionStatus.Unknown && DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    status = await Permissions.RequestAsync<TPermission>();
                    if (status == PermissionStatus.Granted) { return true; }
                    return false;
                }
                else if (status == PermissionStatus.Disabled && DeviceInfo.Platform != DevicePlatform.iOS)
                {
                    status = await Permissions.RequestAsync<TPermission>();
                    if (status == PermissionStatus.Granted) { return true; }
                    return false;

                }
                else if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    // The template receives the permission name as {0}. The extra text, which
                    // starts with a newline, is appended, and the name becomes the alert title.
                    string mensajePermisoIOS = @$"{string.Format(Textos.GetValueOrDefault("ap_PERMISOS_IOS_DENEGADO_CAMBIAR_EN_CONFIG", "El permiso '{0}' es necesario habilitarlo manualmente, desde la configuración de iOS "), tipoPermisoTraduccido)}";
                    await UserDialogs.Instance.AlertAsync(mensajePermisoIOS + tipoPermisoMasInfoTraduccido, tipoPermisoTraduccido);
                    return false;
                }
                else if (DeviceInfo.Platform == DevicePlatform.Android && Permissions.ShouldShowRationale<TPermission>())
                {
                    // Reached only when Android reports that a rationale should be shown, which is
                    // after an earlier denial; confirming continues to the request below.
                    var message = string.Format(Textos.GetValueOrDefault("ap_PERMISOS_DENEGADO_ES_NECESARIO_OTORGAR", "El permiso ''{0}'' es necesario para un correcto funcionamiento de la aplicación. Para habilitar el permiso pulse el boton o cambie el permiso desde ajustes de android ") + tipoPermisoMasInfoTraduccido, tipoPermisoTraduccido);
                    var yes = Textos.GetValueOrDefault("ap_PERMISOS_Habilitar_Permiso", "Habilitar permiso");
                    if (!await UserDialogs.Instance.ConfirmAsync(message, tipoPermisoTraduccido, yes, Textos.CANCELAR))
                    {
                        return false;
                    }
                }

                // Any exception from the request becomes false, treated the same as a refusal.
                try
                {
                    status = await Permissions.RequestAsync<TPermission>();
                }
                catch (System.Exception) { return false; }

                return status == PermissionStatus.Granted;
            }
            return true;
        }

        /// <summary>
        /// Returns the name translated under the attribute's key, or the attribute's default when
        /// Textos has no entry; there is no await, so it completes synchronously.
        /// </summary>
        static async Task<string> ObtenerNombreTraduccionPermiso<TPermission>() where TPermission : BasePermission, new()
        {
            var idioma = (TraducePermisoAttribute)typeof(TPermission).GetCustomAttribute(typeof(TraducePermisoAttribute));

            if (idioma != null)
            {
                return Textos.GetValueOrDefault(idioma.IDI_NOMBRE_PERMISO, idioma.Default_IDI_NOMBRE_PERMISO);
            }
            else
            {
                throw new System.NotImplementedException($"Se esta usando un permiso de xamarin directamente, falta implementar el permiso SM para poder personalizar el IDI en caso de permiso denegado");
            }
        }
        /// <summary>
        /// Same lookup for the extra information, with a newline in front so it starts a new line
        /// when appended to a dialog message.
        /// </summary>
        static async Task<string> ObtenerMasInformacionTraduccionPermiso<TPermission>() where TPermission : BasePermission, new()
        {
            var idioma = (TraducePermisoAttribute)typeof(TPermission).GetCustomAttribute(typeof(TraducePermisoAttribute));

            if (idioma != null)
            {
                return System.Environment.NewLine + Textos.GetValueOrDefault(idioma.IDI_MAS_INFO_PERMISO, idioma.Default_IDI_MAS_INFO_PERMISO);
            }
            else
            {
                throw new System.NotImplementedException($"Se esta usando un permiso de xamarin directamente, falta implementar el permiso SM para poder personalizar el IDI en caso de permiso denegado");
            }
        }
    }


}
