/*
 * Refreshes the stored count of pending validations and then asks the single MenuPageVM instance
 * to update its validations menu item. The count comes from the container-resolved annotations
 * service and is written to UsuarioSettings.VALIDACIONES_PENDIENTES.
 */
using System;
using System.Threading.Tasks;
using FenveRix.Bootstrapping;
using TempoMobile.Core.Services.Interfaces;
using static TempoMobile.Core.TMSettings;
using TempoMobile.ViewModels;
using Autofac;

namespace TempoMobile.Services {
    public class ValidationsService : IValidationsService
    {
        private IAnotacionesService anotacionesService;
        public ValidationsService()
        {
            anotacionesService = Bootstrapper.Container.Resolve<IAnotacionesService>();
        }
        public async Task RecalculatePendingValidationsAsync()
        {
            // When the app is offline or unauthenticated, the user ID is not positive, or the
            // VALIDAR permission is missing, it returns and leaves the stored count and the menu
            // untouched.
            if (!UsuarioSettings.CONECTADO || !UsuarioSettings.AUTENTICADO || UsuarioSettings.ID <= 0 || !PermisosSettings.VALIDAR)
            {
                return;
            }
   
            Version currentVersion = new Version(Core.Helpers.VersionSettings.ApiAssemblyVersion);
            Version requiredVersion = new Version(3, 0, 0);

            // Below 3.0.0 nothing is fetched. Version("3.0") also counts as lower, because its
            // unset build part is -1.
            if (currentVersion >= requiredVersion)
            {
                var pendingValidationCounter = await anotacionesService.GetPendingValidationsCount(UsuarioSettings.ID);
                if (pendingValidationCounter != null)
                {
                    UsuarioSettings.VALIDACIONES_PENDIENTES = pendingValidationCounter.PendingValidations;
                    MenuPageVM.MenuPageVMInstance.UpdateValidationsMenu();
                }
                else
                {
                    // A null response is treated as zero pending validations.
                    ResetValidationsPendientes();
                }
            }
        }

        public void ResetValidationsPendientes()
        {
            UsuarioSettings.VALIDACIONES_PENDIENTES = 0;
            MenuPageVM.MenuPageVMInstance.UpdateValidationsMenu();
        }

    }
}
