/*
 * Manages the signed-in user across the local user repository, the shared UsuarioSettings flags
 * and the server clock. GuardarUsuario is the single write path. It encrypts the password for
 * storage, caps the table at ten users and mirrors the saved user into settings.
 * GetUsuarioConectado reads from settings when both the connected and authenticated flags are set,
 * and from the repository otherwise. The Editar, Actualizar and Logout methods all follow the same
 * order: read the connected user, change a copy, then save it through GuardarUsuario.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TempoMobile.Core.CrashReporting;
using TempoMobile.Core.Helpers;
using TempoMobile.Core.Models;
using TempoMobile.Core.Repositories.Interfaces;
using TempoMobile.Core.Services.Interfaces;
using static TempoMobile.Core.TMSettings;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.WebClient.PCL;

namespace TempoMobile.Core.Services
{
  public class IdentityService : IIdentityService
  {

    private const int NUMERO_MAXIMO_USUARIOS_EN_BBDD = 10;

    private IWebApiClient _webApiClient;
    private IUsuarioRepository _usuarioRepository;
    private IWebClientCaller _webClientCaller;
    private bool _usuarioAutenticado;

    public IdentityService(IUsuarioRepository usuarioRepository, IWebApiClient webApiClient, IWebClientCaller webClientCaller)
    {
      _usuarioRepository = usuarioRepository;
      _webApiClient = webApiClient;
      _webClientCaller = webClientCaller;
    }

    /// <summary>
    /// Saves twice: once to store the user, and again after the login time is fetched. The second
    /// save works because GuardarUsuario restores the plain password on success, so the password is
    /// encrypted only once.
    /// </summary>
    public async Task GuardarUsuarioActualizandoFechaLogin(Usuario usuario)
    {
      var itemToUpdate = await _usuarioRepository.FindAsync(usuario.UsuarioId);
      if (itemToUpdate != null)
      {
        // These values are kept from the stored record, so a fresh login does not lose the sync
        // date or the start page.
        usuario.FechaUltimaSincronizacion = itemToUpdate.FechaUltimaSincronizacion;
        usuario.PaginaInicial = itemToUpdate.PaginaInicial;
      }

      await GuardarUsuario(usuario);

      usuario.FechaUltimoLogin = await ObtenerFechaHora(usuario.UsuarioId);
      await GuardarUsuario(usuario);
    }

    /// <summary>
    /// Changes the Password of the passed object in place. It is encrypted for the write and set
    /// back to the plain text only after a successful write, and settings always receive the plain
    /// value.
    /// </summary>
    public async Task GuardarUsuario(Usuario usuario)
    {
      var itemToUpdate = await _usuarioRepository.FindAsync(usuario.UsuarioId);
      string decryptedPass = usuario.Password;
      usuario.Password = CryptoHelper.Encrypt(usuario.Password);
      if (itemToUpdate != null)
      {
        try
        {
          await _usuarioRepository.UpdateAsync(usuario);
          usuario.Password = decryptedPass;
          SettingsHelpers.VolcadoDeUsuarioASettings(usuario);
        }
        catch (Exception ex)
        {
          // A failed update is reported rather than thrown, so callers continue as if the save had
          // succeeded.
          CrashReport.Instance.Send(ex);
        }
      }
      else
      {
        // Si es un nuevo usuario, comprobaremos cuantos registros de usuarios existen
        var listUsers = (await _usuarioRepository.GetAllAsync());
        if (listUsers != null)
        {
          // Uses an exact comparison with ten. For example, with ten stored users the oldest is
          // deleted before the eleventh is inserted.
          if (listUsers.Count() == NUMERO_MAXIMO_USUARIOS_EN_BBDD)
          {
            // Si ya hay 10 registros borramos el más antiguo.
            await _usuarioRepository.DeleteOldestUserAsync();
          }
          // Nothing is inserted when GetAllAsync returns null.
          await _usuarioRepository.InsertAsync(usuario);
          usuario.Password = decryptedPass;
          SettingsHelpers.VolcadoDeUsuarioASettings(usuario);
        }
      }
    }

    public async Task ActualizarFechaUltimaSincronizacionDelUsuarioConectado(DateTime fecha)
    {
      // Expects GetUsuarioConectado to return a user. The change is made on Copy() instead of on
      // the instance that was returned.
      var user = (await GetUsuarioConectado()).Copy();
      user.FechaUltimaSincronizacion = fecha;
      await GuardarUsuario(user);
    }

    public async Task EditarDatosDelUsuarioConectado(string username, string email, string idioma, int? paginaInicial)
    {
      var user = (await GetUsuarioConectado()).Copy();
      user.Username = username;
      user.Email = email;
      user.Idioma = idioma;
      user.PaginaInicial = paginaInicial;
      await GuardarUsuario(user);
    }

    public async Task EditarContraseñaDelUsuarioConectado(string password)
    {
      var user = (await GetUsuarioConectado()).Copy();
      user.Password = password;
      await GuardarUsuario(user);
    }

    public async Task LogoutUsuarioConectado()
    {
      var user = (await GetUsuarioConectado()).Copy();
      user.Password = null;
      await GuardarUsuario(user);
      // Both flags are cleared after the save, so later calls to GetUsuarioConectado read from the
      // repository instead of from settings.
      UsuarioSettings.CONECTADO = false;
      UsuarioSettings.AUTENTICADO = false;
    }


    public async Task ResetUltimaFechaConexionDeTodosLosUsuarios()
    {
      // Zeroes the sync date in settings as well as in all repository rows, so the current session
      // is reset too.
      UsuarioSettings.FECHA_ULTIMA_SINCRONIZACION = 0;
      await _usuarioRepository.ResetLastUpdateDatesAsync();
    }


    /* Si la aplicación ya se ha logado (necesario si se cierra la app sin más) se enganchará el usuario de la config general 
     * si no cogerá el usuario guardado con el último login y encadenará con la contraseña
     * */
    public async Task<Usuario> GetUsuarioConectado()
    {
      Usuario usuario = null;

      // Settings are used only when both flags are true. In any other case the most recent login
      // in the repository is used.
      if (UsuarioSettings.CONECTADO && UsuarioSettings.AUTENTICADO)
      {
        usuario = SettingsHelpers.VolcadoDeSettingsAUsuario();
      }
      else
      {
        usuario = await _usuarioRepository.GetLastestUserLoggedAsync();

        // The repository stores encrypted passwords, so the password is decrypted here to give
        // callers plain text.
        if (usuario != null)
          usuario.Password = CryptoHelper.Decrypt(usuario.Password);
      }

      return usuario;
    }


    /// <summary>
    /// Prefers the server's time. If that call fails, it falls back to the oldest stored last-login
    /// time plus one hour, or to the device's local time when no user is stored.
    /// </summary>
    private async Task<DateTime> ObtenerFechaHora(int usuarioId)
    {
      var webClientResult = await _webClientCaller.ExecuteAction(() => { return _webApiClient.MarcajesClient.GetFechaHoraServidorAsync(usuarioId); });
      DateTime fechaHora = DateTime.Now;

      if (webClientResult.Success)
      {
        fechaHora = webClientResult.Result;
      }
      else
      {
        var oldestUserConnected = await _usuarioRepository.GetOldestUserLoggedAsync();  //Obtenemos el usuario más antiguo conectado.

        if (oldestUserConnected != null)
          fechaHora = oldestUserConnected.FechaUltimoLogin.AddHours(1);
      }

      return fechaHora;
    }
  }
}
