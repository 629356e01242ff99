/*
 * Lets the user type a new password twice, checks its length and that both entries match, and
 * sends it through AccountService; success shows a confirmation and pops the page, and a failure
 * shows an error unless the server answered unauthorized.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TempoMobile.Core;
using TempoMobile.ViewModels.Base;
using Xamarin.Forms;

namespace TempoMobile.ViewModels
{
    /// <summary>
    /// Cambio de contraseña del usuario conectado (PUT api/perfiles/{id}).
    /// </summary>
    public class ChangePasswordPageVM : BaseViewModelWithValidation
    {
        #region Fields

        private string _newPassword;
        private string _newPasswordConfirmation;

        #endregion

        #region Properties

        public string SaveLabel => TMSettings.Textos.GUARDAR;
        public string LabelNewPassword => TMSettings.Textos.NUEVO_PASSWORD;
        public string LabelNewPasswordConfirmation => TMSettings.Textos.CONFIRMAR_PASSWORD;

        public string NewPassword
        {
            get => _newPassword;
            set => SetProperty(ref _newPassword, value);
        }

        public string NewPasswordConfirmation
        {
            get => _newPasswordConfirmation;
            set => SetProperty(ref _newPasswordConfirmation, value);
        }

        public ICommand SaveCommand => new Command(async () => await SaveAsync());

        #endregion

        #region Constructor

        public ChangePasswordPageVM() : base(TMSettings.Textos.CAMBIAR_PASSWORD)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reports at most one error: the match check runs only when the length check passes, so a
        /// password of the wrong length never also reports a mismatch.
        /// </summary>
        public override void Validate()
        {
            // Clearing first keeps errors from earlier attempts from piling up.
            Errors.Clear();
            if (!AccountService.ValidarLongitudPassword(NewPassword))
            {
                Errors.Add(TMSettings.Textos.PASSWORD_VALIDACION_LONGITUD);
            }
            else if (NewPassword != NewPasswordConfirmation)
            {
                Errors.Add(TMSettings.Textos.PASSWORDS_NO_COINCIDEN);
            }
            IsValid = !Errors.Any();
        }

        private async Task SaveAsync()
        {
            Validate();
            if (!IsValid)
            {
                ShowAlert(string.Join("\n", Errors), TMSettings.Textos.ERROR, TMSettings.Textos.ACEPTAR);
                return;
            }

            // Runs only after validation passed; the result's Success, WebApiException and
            // NoServerConnectivity decide which message follows.
            var result = await AccountService.CambiarPasswordAsync(NewPassword);
            if (result.Success)
            {
                ShowAlert(TMSettings.Textos.DATOS_GUARDADOS_TEXT, TMSettings.Textos.CAMBIAR_PASSWORD, TMSettings.Textos.ACEPTAR);
                await Navigator.PopAsync();
            }
            else if (result.WebApiException == null || !result.WebApiException.IsUnauthorized)
            {
                // Unauthorized responses get no alert here; any other failure shows either a
                // no-connection or a generic error message.
                ShowAlert(result.NoServerConnectivity ? TMSettings.Textos.SIN_CONEXION_SERVIDOR : TMSettings.Textos.ERROR_GENERAL, TMSettings.Textos.ERROR, TMSettings.Textos.ACEPTAR);
            }
        }

        #endregion
    }
}
