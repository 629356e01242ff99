/*
 * Supplies the built-in Spanish interface texts used to seed the texts database when it holds
 * none. A lazily created single instance exposes Textos, which builds its list of Texto records on
 * first read and returns that same list on every later read, so changes a caller makes to it are
 * seen by all later callers. TextosRepository reads it when the stored texts are empty or when
 * none match the chosen culture.
 */
using System.Collections.Generic;
using TempoMobile.Core.Models;

namespace TempoMobile.Core
{
    public class DatabaseInitializer
    {
        /// <summary>
        /// Created on the first read of Instance; the private constructor keeps any other code from
        /// making a second one.
        /// </summary>
        private static DatabaseInitializer _instance;
        /// <summary>
        /// Null until Textos is first read; AddTexto appends to it, so AddTexto must only run after
        /// the list has been created.
        /// </summary>
        private List<Texto> _textosIniciales;

        public static DatabaseInitializer Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DatabaseInitializer();
                }
                return _instance;
            }
        }

        private DatabaseInitializer()
        {
        }

        public List<Texto> Textos
        {
            get
            {
                // The list is filled only once, with 36 entries that all have culture "es"; a
                // second read skips this block and returns the filled list.
                if(_textosIniciales == null)
                {
                    _textosIniciales = new List<Texto>();
                    // Arguments are the text id, the displayed value and the culture code, in that
                    // order.
                    AddTexto("ap_FLD_USER", "Usuario", "es");
                    AddTexto("ap_FLD_PASSWORD", "Contraseña", "es");
                    AddTexto("ap_LBL_AUTOLOGIN", "Guardar credenciales", "es");
                    AddTexto("ap_BTN_LOGIN", "Entrar", "es");
                    AddTexto("ap_LBL_URL_SERVIDOR", "Servidor", "es");
                    AddTexto("ap_USUARIO_CONSTRAINT_LENGTH", "El usuario debe tener una longitud entre 6 y 20 caracteres", "es");
                    AddTexto("ap_CLAVE_CONSTRAINT_LENGTH", "La contraseña debe tener entre 6 y 20 caracteres", "es");
                    AddTexto("ap_CLAVE_CONSTRAINT_CARACTER", "La contraseña no puede contener los caracteres |”@•#~$%&/()=¿*+[]{};:<>€", "es");
                    AddTexto("ap_MSG_ERROR_URL_SERVIDOR", "URL del Servidor incorrecta", "es");
                    AddTexto("ap_MENSAJE_ENOUGH_MEMORY_TITLE", "Error", "es");
                    AddTexto("ap_BTN_OK", "Aceptar", "es");
                    AddTexto("ap_MENU_SALIR", "Salir", "es");
                    AddTexto("ap_MENU_LINK", "Link", "es");
                    AddTexto("ap_LBL_RESETEAR", "Reiniciar valores", "es");
                    AddTexto("ap_CONFIRMACION_RESET_TEXT", "¿Desea reestablecer los valores por defecto?", "es");
                    AddTexto("ap_CONFIRMACION_RESET_TITLE", "Reiniciar valores", "es");
                    AddTexto("ap_BTN_GUARDAR", "Guardar", "es");
                    AddTexto("ap_MSG_REALIZANDO_LOGIN", "Comprobando credenciales...", "es");
                    AddTexto("ap_MSG_ERROR", "Error", "es");
                    AddTexto("ap_MSG_SIN_CONEXION_INTERNET", "Sin conexión de red", "es");
                    AddTexto("ap_MSG_SIN_CONEXION_SERVIDOR", "Sin conexión con el servidor", "es");
                    AddTexto("ap_LBL_HABILITAR_ENVIO_LOGS", "Enviar de Trazas", "es");
                    AddTexto("ap_MSG_HABILITAR_ENVIO_LOGS", "Habilitar esta opción implica el envío de información del dispositivo al proveedor.", "es");
                    AddTexto("ap_LBL_VERSION", "Versión", "es");
                    AddTexto("ap_VERSION_APP", "Versión App", "es");
                    AddTexto("ap_VERSION_SERVIDOR", "Versión Servidor", "es");
                    AddTexto("ap_GUARDANDO", "Guardando", "es");
                    AddTexto("ap_BTN_CANCELAR", "Cancelar", "es");
                    AddTexto("ap_MENU_CONFIGURACION", "Configuración", "es");
                    AddTexto("ap_MSG_COMPROBANDO_VERSION", "Comprobando versión", "es");
                    AddTexto("ap_MSG_WEB_API_NO_DISPONIBLE", "WebApi no disponible", "es");
                    AddTexto("ap_OPCIONES", "Opciones", "es");
                    AddTexto("ap_INFORMACION", "Información", "es");
                    AddTexto("ap_CONTACTA_CON_ADMINISTRADOR", "No dispone de permisos para acceder a la aplicación. Por favor, contacte con su administrador", "es");
                    // Contains a {0} placeholder, so passing it to string.Format with no argument
                    // throws FormatException.
                    AddTexto("ap_OPEN_ID_PARAMETER_ERROR", "No tiene bien configurado los parámetros de OpenId. Parámetro {0}. Por favor, contacte con su administrador", "es");
                    AddTexto("ap_MSG_ERROR_SERVIDOR", "Se ha producido un error en el servidor, consulte con el administrador.", "es");
                }
                return _textosIniciales;
            }
        }

        /// <summary>
        /// Builds one Texto from its three arguments and appends it, so entries keep the order of
        /// the calls; no check is made for a repeated Id.
        /// </summary>
        private void AddTexto(string Id, string Valor, string Cultura)
        {
            var newText = new Texto { Id = Id, Valor = Valor, Cultura = Cultura };
            _textosIniciales.Add(newText);
        }
    }
}
