using System;
using System.Threading.Tasks;
using TempoMobile.Core.Models;

namespace TempoMobile.Core.Services.Interfaces
{
    public interface IIdentityService
    {
        /// <summary>
        /// Guarda el usuario en local
        /// Actualiza la fecha de login
        /// </summary>
        /// <param name="usuario"></param>
        Task GuardarUsuarioActualizandoFechaLogin(Usuario usuario);

        /// <summary>
        /// se actualiza la fecha de última sincronización con el server del uauario actualmente conectado
        /// </summary>
        /// <param name="fecha"></param>
        Task ActualizarFechaUltimaSincronizacionDelUsuarioConectado(DateTime fecha);

        /// <summary>
        /// Guarda el usuario en local
        /// No Actualiza la fecha de login
        /// </summary>
        /// <param name="usuario"></param>
        Task GuardarUsuario(Usuario usuario);

        /// <summary>
        /// edita los datos del usuario conectado
        /// </summary>
        /// <param name="username"></param>
        /// <param name="email"></param>
        /// <param name="idioma"></param>
        /// <param name="paginaInicial"></param>
        Task EditarDatosDelUsuarioConectado(string username, string email, string idioma, int? paginaInicial);

        /// <summary>
        /// Cambia la contraseña del usuario conectado
        /// </summary>
        /// <param name="password"></param>
        Task EditarContraseñaDelUsuarioConectado(string password);

        /// <summary>
        /// Se Borra el token de autenticación y se borra el usuario de la tabla de usuarios Local
        /// Se borra al usuario de usuarios y no se actualiza la fecha de su última conexión para saber siempre quienes fueron los últimos que se conectaron
        /// </summary>
        /// <returns></returns>
        Task LogoutUsuarioConectado();

        /// <summary>
        /// Resetea la última fecha de conexión de todos los usuarios
        /// </summary>
        Task ResetUltimaFechaConexionDeTodosLosUsuarios();

        /// <summary>
        /// obtiene el usuario actualmente conectado
        /// </summary>
        /// <returns></returns>
        Task<Usuario> GetUsuarioConectado();
    }
}
