/*
 * Maps named static string properties onto keys in the cross-platform settings store from
 * Plugin.Settings, so each text value can be read and replaced at run time by its key. All reads
 * and writes go through the shared AppSettings instance. That instance is created lazily from
 * CrossSettings.Current on first use, unless a caller assigns another ISettings first. Every
 * property getter asks the store for its key. When nothing is stored, the getter gets back the key
 * itself (or an empty string for CULTURE), so a missing entry shows up as its key instead of
 * failing. Three helper methods at the end let callers write, read with key fallback, or read with
 * their own default for any key, including keys no property covers.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System;

namespace TempoMobile.Core; public static partial class TMSettings
{
    /// <summary>
    /// Holds no state besides the lazily built store reference. Every property is a pass-through to
    /// that store, so nothing is cached in memory here, and values last only as long as the store
    /// keeps them.
    /// </summary>
    public static class Textos
    {
        /// <summary>
        /// Wraps the store so it is resolved only when first needed. It stays null until
        /// AppSettings is first read or assigned, and the getter's null check depends on that.
        /// </summary>
        static Lazy<ISettings> _appSettings;
        /// <summary>
        /// Single access point for every read and write in this class. Assigning it before any text
        /// is read sends all properties and the three helpers to another ISettings implementation
        /// instead of the platform store.
        /// </summary>
        public static ISettings AppSettings
        {
            get
            {
                // Only a read that happens before any earlier read or assignment builds the Lazy.
                // After that, the existing wrapper is reused, including one installed by the
                // setter.
                if (_appSettings == null)
                {
                    // PublicationOnly lets concurrent first reads each run the factory and keeps
                    // whichever result is published first, so no lock is held while the store is
                    // resolved. An exception thrown by the factory is not cached, so a later read
                    // tries again.
                    _appSettings = new Lazy<ISettings>(() =>
                    {
                        // The platform store is taken at first access rather than when the type
                        // loads, so nothing touches it until the first text is actually read or
                        // written.
                        return CrossSettings.Current;
                    }, System.Threading.LazyThreadSafetyMode.PublicationOnly);
                }
                // Value returns the same instance on every later read until the setter swaps the
                // wrapper, so all properties share one store.
                return _appSettings.Value;
            }
            // Replaces the wrapper outright instead of resetting its value. Assigning at any time,
            // even after earlier reads, switches all later reads and writes to the new store.
            // Entries written to the old store are not carried over.
            set
            {
                // The lambda captures the assigned instance. Assigning null leaves a wrapper whose
                // Value is null, because the getter's null check only looks at the wrapper. The
                // next property access then throws NullReferenceException.
                _appSettings = new Lazy<ISettings>(() => value, System.Threading.LazyThreadSafetyMode.PublicationOnly);
            }
        }

        /// <summary>
        /// Unlike every other property in this class, which falls back to its own key, this one
        /// falls back to an empty string. Callers can therefore use string.IsNullOrEmpty to tell
        /// that no value has been stored yet.
        /// </summary>
        public static string CULTURE
        {
          get { return AppSettings.GetValueOrDefault("CULTURE", string.Empty); }
          // The setter stores under the same literal the getter reads. The two strings must stay
          // identical, or writes would land in one entry while reads keep returning the default
          // from another.
          set { AppSettings.AddOrUpdateValue("CULTURE", value); }
        }

        /// <summary>
        /// The key literal, not the property name, identifies the stored entry. Renaming the
        /// property keeps stored text reachable. Changing the literal leaves earlier stored text
        /// unreachable, and the getter then returns the new key string.
        /// </summary>
        public static string USUARIO
        {
            // With nothing stored, the library's GetValueOrDefault hands back its second argument,
            // so this returns "ap_FLD_USER". After USUARIO = "X" it returns "X" until the entry is
            // overwritten.
            get { return AppSettings.GetValueOrDefault("ap_FLD_USER", "ap_FLD_USER"); }
            set { AppSettings.AddOrUpdateValue("ap_FLD_USER", value); }
        }
        /// <summary>
        /// Reads and writes the same key as USUARIO_LONGITUD_NO_PERMITIDA further down. Assigning
        /// either property changes what both of them return.
        /// </summary>
        public static string USUARIO_VALIDACION_LONGITUD
        {
            // The value is kept and returned as a string. Nothing here parses it as a number or
            // checks its content, so callers get back whatever text was stored or the key.
            get { return AppSettings.GetValueOrDefault("ap_USUARIO_CONSTRAINT_LENGTH", "ap_USUARIO_CONSTRAINT_LENGTH"); }
            set { AppSettings.AddOrUpdateValue("ap_USUARIO_CONSTRAINT_LENGTH", value); }
        }
        /// <summary>
        /// Like the other properties, this is a plain text entry in the shared store. It holds
        /// whatever was last assigned or loaded for its key, and falls back to the key when empty
        /// of data.
        /// </summary>
        public static string PASSWORD
        {
            get { return AppSettings.GetValueOrDefault("ap_FLD_PASSWORD", "ap_FLD_PASSWORD"); }
            set { AppSettings.AddOrUpdateValue("ap_FLD_PASSWORD", value); }
        }
        public static string PASSWORD_VALIDACION_LONGITUD
        {
            get { return AppSettings.GetValueOrDefault("ap_CLAVE_CONSTRAINT_LENGTH", "ap_CLAVE_CONSTRAINT_LENGTH"); }
            set { AppSettings.AddOrUpdateValue("ap_CLAVE_CONSTRAINT_LENGTH", value); }
        }
        /// <summary>
        /// The property name and its key literal are spelled differently. When tracing where this
        /// entry is filled, search for the key string in the getter, not the property name.
        /// </summary>
        public static string PASSWORD_VALIDACION_CATECTERES
        {
            get { return AppSettings.GetValueOrDefault("ap_CLAVE_CONSTRAINT_CARACTER", "ap_CLAVE_CONSTRAINT_CARACTER"); }
            set { AppSettings.AddOrUpdateValue("ap_CLAVE_CONSTRAINT_CARACTER", value); }
        }
        /// <summary>
        /// Each get is a fresh store lookup. A value assigned through the setter or through
        /// AddOrUpdateSettings is therefore visible on the very next read, with no invalidation
        /// step.
        /// </summary>
        public static string LOGIN
        {
            // The key carries a prefix segment that the property name does not. Loaders must use
            // the full literal shown here for the value to reach this getter.
            get { return AppSettings.GetValueOrDefault("ap_BTN_LOGIN", "ap_BTN_LOGIN"); }
            set { AppSettings.AddOrUpdateValue("ap_BTN_LOGIN", value); }
        }
        public static string REALIZANDO_LOGIN
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_REALIZANDO_LOGIN", "ap_MSG_REALIZANDO_LOGIN"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_REALIZANDO_LOGIN", value); }
        }
        public static string GUARDAR_CREDENCIALES
        {
            get { return AppSettings.GetValueOrDefault("ap_LBL_AUTOLOGIN", "ap_LBL_AUTOLOGIN"); }
            set { AppSettings.AddOrUpdateValue("ap_LBL_AUTOLOGIN", value); }
        }
        /// <summary>
        /// This entry and SIN_PERMISOS below use two separate keys. Setting one leaves the other at
        /// its stored value or at its key fallback, so both need loading for both to change.
        /// </summary>
        public static string SIN_PERMISOS_TITLE
        {
            get { return AppSettings.GetValueOrDefault("ap_NO_TIENES_OPCIONES_DISPONIBLES", "ap_NO_TIENES_OPCIONES_DISPONIBLES"); }
            set { AppSettings.AddOrUpdateValue("ap_NO_TIENES_OPCIONES_DISPONIBLES", value); }
        }
        public static string SIN_PERMISOS
        {
            get { return AppSettings.GetValueOrDefault("ap_CONTACTA_CON_ADMINISTRADOR", "ap_CONTACTA_CON_ADMINISTRADOR"); }
            set { AppSettings.AddOrUpdateValue("ap_CONTACTA_CON_ADMINISTRADOR", value); }
        }
        /// <summary>
        /// As a worked case, AddOrUpdateSettings("ap_MENU", "M") followed by a read of MENU returns
        /// "M", because both calls address the same key in the same store instance.
        /// </summary>
        public static string MENU
        {
            get { return AppSettings.GetValueOrDefault("ap_MENU", "ap_MENU"); }
            set { AppSettings.AddOrUpdateValue("ap_MENU", value); }
        }
        /// <summary>
        /// MARCAJES reads ap_MENU_MARCAJE, while MARCAJE further down reads ap_MARCAJE. Despite the
        /// similar names, these are two independent entries.
        /// </summary>
        public static string MARCAJES
        {
            get { return AppSettings.GetValueOrDefault("ap_MENU_MARCAJE", "ap_MENU_MARCAJE"); }
            set { AppSettings.AddOrUpdateValue("ap_MENU_MARCAJE", value); }
        }
        public static string PERFIL_PERSONAL
        {
            get { return AppSettings.GetValueOrDefault("ap_MENU_PERFILPERSONAL", "ap_MENU_PERFILPERSONAL"); }
            set { AppSettings.AddOrUpdateValue("ap_MENU_PERFILPERSONAL", value); }
        }
        public static string CONFIGURACION
        {
            get { return AppSettings.GetValueOrDefault("ap_MENU_CONFIGURACION", "ap_MENU_CONFIGURACION"); }
            set { AppSettings.AddOrUpdateValue("ap_MENU_CONFIGURACION", value); }
        }
        public static string SALIR
        {
            get { return AppSettings.GetValueOrDefault("ap_MENU_SALIR", "ap_MENU_SALIR"); }
            set { AppSettings.AddOrUpdateValue("ap_MENU_SALIR", value); }
        }
        /// <summary>
        /// INCIDENCIA, INCIDENCIA_SELECCIONAR and INCIDENCIA_SIN_ESPECIFICAR use three unrelated
        /// keys. None is derived from another, so each needs its own stored value or it shows its
        /// own key.
        /// </summary>
        public static string INCIDENCIA
        {
            get { return AppSettings.GetValueOrDefault("ap_LBL_INCIDENCIAS", "ap_LBL_INCIDENCIAS"); }
            set { AppSettings.AddOrUpdateValue("ap_LBL_INCIDENCIAS", value); }
        }
        public static string INCIDENCIA_SELECCIONAR
        {
            get { return AppSettings.GetValueOrDefault("ap_BTN_INCIDENCIAS", "ap_BTN_INCIDENCIAS"); }
            set { AppSettings.AddOrUpdateValue("ap_BTN_INCIDENCIAS", value); }
        }
        public static string INCIDENCIA_SIN_ESPECIFICAR
        {
            get { return AppSettings.GetValueOrDefault("ap_NINGUNA_INCIDENCIA", "ap_NINGUNA_INCIDENCIA"); }
            set { AppSettings.AddOrUpdateValue("ap_NINGUNA_INCIDENCIA", value); }
        }
        /// <summary>
        /// The TAREA group mirrors the INCIDENCIA group with its own three keys. Writing one does
        /// not touch the others.
        /// </summary>
        public static string TAREA
        {
            get { return AppSettings.GetValueOrDefault("ap_LBL_TAREAS", "ap_LBL_TAREAS"); }
            set { AppSettings.AddOrUpdateValue("ap_LBL_TAREAS", value); }
        }
        public static string TAREA_SELECCIONAR
        {
            get { return AppSettings.GetValueOrDefault("ap_BTN_TAREAS", "ap_BTN_TAREAS"); }
            set { AppSettings.AddOrUpdateValue("ap_BTN_TAREAS", value); }
        }
        public static string TAREA_SIN_ESPECIFICAR
        {
            get { return AppSettings.GetValueOrDefault("ap_NINGUNA_TAREA", "ap_NINGUNA_TAREA"); }
            set { AppSettings.AddOrUpdateValue("ap_NINGUNA_TAREA", value); }
        }
        /// <summary>
        /// COMENTARIO and ESCRIBE_UN_COMENTARIO are separate entries. A reader that displays one
        /// never falls back to the other, only to its own key.
        /// </summary>
        public static string COMENTARIO
        {
            get { return AppSettings.GetValueOrDefault("ap_LBL_COMENTARIO", "ap_LBL_COMENTARIO"); }
            set { AppSettings.AddOrUpdateValue("ap_LBL_COMENTARIO", value); }
        }
        public static string ESCRIBE_UN_COMENTARIO
        {
            get { return AppSettings.GetValueOrDefault("ap_ESCRIBE_UN_COMENTARIO", "ap_ESCRIBE_UN_COMENTARIO"); }
            set { AppSettings.AddOrUpdateValue("ap_ESCRIBE_UN_COMENTARIO", value); }
        }
        /// <summary>
        /// Although the name refers to a maximum length, this is a string entry. The getter never
        /// yields a number, and a caller needing one must parse the returned text itself.
        /// </summary>
        public static string COMENTARIO_MAX_LENGTH
        {
          get { return AppSettings.GetValueOrDefault("ap_MENSAJE_COMENTARIO_MAX_LENGTH", "ap_MENSAJE_COMENTARIO_MAX_LENGTH"); }
          set { AppSettings.AddOrUpdateValue("ap_MENSAJE_COMENTARIO_MAX_LENGTH", value); }
        }
        /// <summary>
        /// IMAGEN, ADJUNTAR_IMAGEN and ELIMINAR_IMAGEN each map to their own key. The two action
        /// entries use keys whose last segment differs from the property names.
        /// </summary>
        public static string IMAGEN
        {
            get { return AppSettings.GetValueOrDefault("ap_LBL_IMAGEN", "ap_LBL_IMAGEN"); }
            set { AppSettings.AddOrUpdateValue("ap_LBL_IMAGEN", value); }
        }
        public static string ADJUNTAR_IMAGEN
        {
            get { return AppSettings.GetValueOrDefault("ap_BTN_ADJUNTAR_FOTO", "ap_BTN_ADJUNTAR_FOTO"); }
            set { AppSettings.AddOrUpdateValue("ap_BTN_ADJUNTAR_FOTO", value); }
        }
        public static string ELIMINAR_IMAGEN
        {
            get { return AppSettings.GetValueOrDefault("ap_BTN_ELIMINAR_FOTO", "ap_BTN_ELIMINAR_FOTO"); }
            set { AppSettings.AddOrUpdateValue("ap_BTN_ELIMINAR_FOTO", value); }
        }
        /// <summary>
        /// Shares its key with IMAGEN_TAMANYO_MAXIMO further down. An assignment to either property
        /// is returned by both, and both fall back to the same key string.
        /// </summary>
        public static string SIZE_IMAGEN_SUPERADO
        {
            get { return AppSettings.GetValueOrDefault("ap_MENSAJE_CONTENT_LENGTH_TOOLARGE_TEXT", "ap_MENSAJE_CONTENT_LENGTH_TOOLARGE_TEXT"); }
            set { AppSettings.AddOrUpdateValue("ap_MENSAJE_CONTENT_LENGTH_TOOLARGE_TEXT", value); }
        }
        public static string REALIZANDO_MARCAJE
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_REALIZANDO_MARCAJE", "ap_MSG_REALIZANDO_MARCAJE"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_REALIZANDO_MARCAJE", value); }
        }
        /// <summary>
        /// The title and message for this event are stored under two keys ending in _TITLE and
        /// _TEXT. They can be set independently, so one may show stored text while the other still
        /// shows its key.
        /// </summary>
        public static string MARCAJE_REALIZADO_CORRECTAMENTE_TITLE
        {
            get { return AppSettings.GetValueOrDefault("ap_EXITO_MARCAJE_TITLE", "ap_EXITO_MARCAJE_TITLE"); }
            set { AppSettings.AddOrUpdateValue("ap_EXITO_MARCAJE_TITLE", value); }
        }
        public static string MARCAJE_REALIZADO_CORRECTAMENTE_MESSAGE
        {
            get { return AppSettings.GetValueOrDefault("ap_EXITO_MARCAJE_TEXT", "ap_EXITO_MARCAJE_TEXT"); }
            set { AppSettings.AddOrUpdateValue("ap_EXITO_MARCAJE_TEXT", value); }
        }
        /// <summary>
        /// ENTRADA and SALIDA are independent entries. If neither has been loaded, each returns its
        /// own key, so they still differ from each other.
        /// </summary>
        public static string ENTRADA
        {
            get { return AppSettings.GetValueOrDefault("ap_BTN_ENTRADA", "ap_BTN_ENTRADA"); }
            set { AppSettings.AddOrUpdateValue("ap_BTN_ENTRADA", value); }
        }
        public static string SALIDA
        {
            get { return AppSettings.GetValueOrDefault("ap_BTN_SALIDA", "ap_BTN_SALIDA"); }
            set { AppSettings.AddOrUpdateValue("ap_BTN_SALIDA", value); }
        }
        public static string AUTOMATICO
        {
            get { return AppSettings.GetValueOrDefault("ap_AUTOMATICO", "ap_AUTOMATICO"); }
            set { AppSettings.AddOrUpdateValue("ap_AUTOMATICO", value); }
        }
        /// <summary>
        /// The key adds a segment not present in the property name. Keep the literal unchanged when
        /// editing, because stored data is addressed only by it.
        /// </summary>
        public static string MARCAJE_TAREA_OBLIGADA
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_MARCAJE_TAREA_OBLIGADA", "ap_MSG_MARCAJE_TAREA_OBLIGADA"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_MARCAJE_TAREA_OBLIGADA", value); }
        }
        public static string POSICION_ACTUAL
        {
            get { return AppSettings.GetValueOrDefault("ap_POSICION_ACTUAL", "ap_POSICION_ACTUAL"); }
            set { AppSettings.AddOrUpdateValue("ap_POSICION_ACTUAL", value); }
        }
        public static string EDITAR_MARCAJE
        {
            get { return AppSettings.GetValueOrDefault("ap_EDITAR_MARCAJE", "ap_EDITAR_MARCAJE"); }
            set { AppSettings.AddOrUpdateValue("ap_EDITAR_MARCAJE", value); }
        }
        public static string OPCIONES_MARCAJE
        {
            get { return AppSettings.GetValueOrDefault("ap_OPCIONES_MARCAJE", "ap_OPCIONES_MARCAJE"); }
            set { AppSettings.AddOrUpdateValue("ap_OPCIONES_MARCAJE", value); }
        }
        /// <summary>
        /// DOCUMENTO and INVALID_DOCUMENTO_PREVIEW use different keys. Storing one leaves the other
        /// at its fallback.
        /// </summary>
        public static string DOCUMENTO
        {
            get { return AppSettings.GetValueOrDefault("ap_DOCUMENTO", "ap_DOCUMENTO"); }
            set { AppSettings.AddOrUpdateValue("ap_DOCUMENTO", value); }
        }
        public static string DETALLE_MARCAJE
        {
            get { return AppSettings.GetValueOrDefault("ap_DETALLE_MARCAJE", "ap_DETALLE_MARCAJE"); }
            set { AppSettings.AddOrUpdateValue("ap_DETALLE_MARCAJE", value); }
        }
        public static string INVALID_DOCUMENTO_PREVIEW
        {
            get { return AppSettings.GetValueOrDefault("ap_INVALID_DOCUMENTO_PREVIEW", "ap_INVALID_DOCUMENTO_PREVIEW"); }
            set { AppSettings.AddOrUpdateValue("ap_INVALID_DOCUMENTO_PREVIEW", value); }
        }
        /// <summary>
        /// MARCAJE_MANUAL and MANUAL further down are distinct keys. MANUAL does not read this
        /// entry and this one does not read MANUAL.
        /// </summary>
        public static string MARCAJE_MANUAL
        {
            get { return AppSettings.GetValueOrDefault("ap_MARCAJE_MANUAL", "ap_MARCAJE_MANUAL"); }
            set { AppSettings.AddOrUpdateValue("ap_MARCAJE_MANUAL", value); }
        }
        /// <summary>
        /// HORA reads ap_LBL_HORA, while HORAS further down reads ap_LBL_HORAS. The singular and
        /// plural forms are two entries, not one.
        /// </summary>
        public static string HORA
        {
            get { return AppSettings.GetValueOrDefault("ap_LBL_HORA", "ap_LBL_HORA"); }
            set { AppSettings.AddOrUpdateValue("ap_LBL_HORA", value); }
        }
        public static string FECHA
        {
            get { return AppSettings.GetValueOrDefault("ap_FECHA", "ap_FECHA"); }
            set { AppSettings.AddOrUpdateValue("ap_FECHA", value); }
        }
        /// <summary>
        /// The stored text is returned exactly as stored, even an empty string. Only
        /// GetTextosSettingsValue turns an empty stored value back into the key.
        /// </summary>
        public static string FECHA_INCORRECTA
        {
            get { return AppSettings.GetValueOrDefault("ap_FECHA_INCORRECTA", "ap_FECHA_INCORRECTA"); }
            set { AppSettings.AddOrUpdateValue("ap_FECHA_INCORRECTA", value); }
        }
        public static string HORA_INCORRECTA 
        {
          get { return AppSettings.GetValueOrDefault("ap_HORA_INCORRECTA", "ap_HORA_INCORRECTA"); }
          set { AppSettings.AddOrUpdateValue("ap_HORA_INCORRECTA", value); }
        }
        /// <summary>
        /// SIN_MARCAJES_DIA and SIN_MARCAJES differ by one key segment. Loaders must write both for
        /// both to change.
        /// </summary>
        public static string SIN_MARCAJES_DIA
        {
            get { return AppSettings.GetValueOrDefault("ap_SIN_MARCAJES_DIA", "ap_SIN_MARCAJES_DIA"); }
            set { AppSettings.AddOrUpdateValue("ap_SIN_MARCAJES_DIA", value); }
        }
        public static string SIN_MARCAJES
        {
            get { return AppSettings.GetValueOrDefault("ap_SIN_MARCAJES", "ap_SIN_MARCAJES"); }
            set { AppSettings.AddOrUpdateValue("ap_SIN_MARCAJES", value); }
        }
        public static string HISTORIAL
        {
            get { return AppSettings.GetValueOrDefault("ap_HISTORIAL", "ap_HISTORIAL"); }
            set { AppSettings.AddOrUpdateValue("ap_HISTORIAL", value); }
        }
        public static string MANUAL
        {
            get { return AppSettings.GetValueOrDefault("ap_MANUAL", "ap_MANUAL"); }
            set { AppSettings.AddOrUpdateValue("ap_MANUAL", value); }
        }
        /// <summary>
        /// EQUIPO reads a key under the menu prefix, while the three EQUIPO_ entries below read
        /// short keys without that prefix.
        /// </summary>
        public static string EQUIPO
        {
            get { return AppSettings.GetValueOrDefault("ap_MENU_EQUIPO", "ap_MENU_EQUIPO"); }
            set { AppSettings.AddOrUpdateValue("ap_MENU_EQUIPO", value); }
        }
        /// <summary>
        /// EQUIPO_TODOS reads ap_TODOS. TODAS near the end of the class reads ap_TODAS, a different
        /// entry, so setting one does not affect the other.
        /// </summary>
        public static string EQUIPO_TODOS
        {
            get { return AppSettings.GetValueOrDefault("ap_TODOS", "ap_TODOS"); }
            set { AppSettings.AddOrUpdateValue("ap_TODOS", value); }
        }
        public static string EQUIPO_PRESENTES
        {
            get { return AppSettings.GetValueOrDefault("ap_PRESENTES", "ap_PRESENTES"); }
            set { AppSettings.AddOrUpdateValue("ap_PRESENTES", value); }
        }
        public static string EQUIPO_AUSENTES
        {
            get { return AppSettings.GetValueOrDefault("ap_AUSENTES", "ap_AUSENTES"); }
            set { AppSettings.AddOrUpdateValue("ap_AUSENTES", value); }
        }
        /// <summary>
        /// INFORMACION_ADICIONAL and INFORMACION further down are stored under different keys.
        /// Setting one does not fill the other.
        /// </summary>
        public static string INFORMACION_ADICIONAL
        {
            get { return AppSettings.GetValueOrDefault("ap_INFORMACION_ADICIONAL", "ap_INFORMACION_ADICIONAL"); }
            set { AppSettings.AddOrUpdateValue("ap_INFORMACION_ADICIONAL", value); }
        }
        public static string CONTACTO
        {
            get { return AppSettings.GetValueOrDefault("ap_CONTACTO", "ap_CONTACTO"); }
            set { AppSettings.AddOrUpdateValue("ap_CONTACTO", value); }
        }
        public static string HORARIO
        {
            get { return AppSettings.GetValueOrDefault("ap_HORARIO", "ap_HORARIO"); }
            set { AppSettings.AddOrUpdateValue("ap_HORARIO", value); }
        }
        /// <summary>
        /// TERMINAL, MOVIL and TELEFONO_EMPRESA are three independent keys. Each getter only ever
        /// returns its own stored text or its own key.
        /// </summary>
        public static string TERMINAL
        {
            get { return AppSettings.GetValueOrDefault("ap_TERMINAL", "ap_TERMINAL"); }
            set { AppSettings.AddOrUpdateValue("ap_TERMINAL", value); }
        }
        public static string MOVIL
        {
            get { return AppSettings.GetValueOrDefault("ap_MOVIL", "ap_MOVIL"); }
            set { AppSettings.AddOrUpdateValue("ap_MOVIL", value); }
        }
        public static string TELEFONO_EMPRESA
        {
            get { return AppSettings.GetValueOrDefault("ap_TELEFONO_EMPRESA", "ap_TELEFONO_EMPRESA"); }
            set { AppSettings.AddOrUpdateValue("ap_TELEFONO_EMPRESA", value); }
        }
        /// <summary>
        /// Reads and writes the same key as USUARIO_VALIDACION_LONGITUD. Setting this property
        /// changes that one as well, and both return the same key when nothing is stored.
        /// </summary>
        public static string USUARIO_LONGITUD_NO_PERMITIDA
        {
            get { return AppSettings.GetValueOrDefault("ap_USUARIO_CONSTRAINT_LENGTH", "ap_USUARIO_CONSTRAINT_LENGTH"); }
            set { AppSettings.AddOrUpdateValue("ap_USUARIO_CONSTRAINT_LENGTH", value); }
        }
        /// <summary>
        /// NOMBRE_USUARIO reads ap_LBL_USUARIO, which is a different key from the one USUARIO
        /// reads, so the two properties can hold different text.
        /// </summary>
        public static string NOMBRE_USUARIO
        {
            get { return AppSettings.GetValueOrDefault("ap_LBL_USUARIO", "ap_LBL_USUARIO"); }
            set { AppSettings.AddOrUpdateValue("ap_LBL_USUARIO", value); }
        }
        /// <summary>
        /// EMAIL reads ap_LBL_CORREO, while MAIL further down reads ap_MAIL. The two email-related
        /// properties are not tied to one another.
        /// </summary>
        public static string EMAIL
        {
          get { return AppSettings.GetValueOrDefault("ap_LBL_CORREO", "ap_LBL_CORREO"); }
          set { AppSettings.AddOrUpdateValue("ap_LBL_CORREO", value); }
        }
        /// <summary>
        /// The length and pattern entries for this field use two keys that differ only in their
        /// last segment. Each must be loaded separately.
        /// </summary>
        public static string EMAIL_LONGITUD_NO_PERMITIDA
        {
            get { return AppSettings.GetValueOrDefault("ap_MAIL_CONSTRAINT_LENGTH", "ap_MAIL_CONSTRAINT_LENGTH"); }
            set { AppSettings.AddOrUpdateValue("ap_MAIL_CONSTRAINT_LENGTH", value); }
        }
        public static string EMAIL_FORMATO_INCORRECTO
        {
            get { return AppSettings.GetValueOrDefault("ap_MAIL_CONSTRAINT_PATTERN", "ap_MAIL_CONSTRAINT_PATTERN"); }
            set { AppSettings.AddOrUpdateValue("ap_MAIL_CONSTRAINT_PATTERN", value); }
        }
        public static string IDIOMA
        {
            get { return AppSettings.GetValueOrDefault("ap_LBL_IDIOMAS", "ap_LBL_IDIOMAS"); }
            set { AppSettings.AddOrUpdateValue("ap_LBL_IDIOMAS", value); }
        }
        /// <summary>
        /// CAMBIAR_PASSWORD, NUEVO_PASSWORD and CONFIRMAR_PASSWORD each point to a separate key,
        /// and PASSWORDS_NO_COINCIDEN adds a fourth. None of them reads the key used by PASSWORD.
        /// </summary>
        public static string CAMBIAR_PASSWORD
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_CAMBIAR_PASSWORD", "ap_MSG_CAMBIAR_PASSWORD"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_CAMBIAR_PASSWORD", value); }
        }
        public static string NUEVO_PASSWORD
        {
            get { return AppSettings.GetValueOrDefault("ap_LBL_CLAVE", "ap_LBL_CLAVE"); }
            set { AppSettings.AddOrUpdateValue("ap_LBL_CLAVE", value); }
        }
        public static string CONFIRMAR_PASSWORD
        {
            get { return AppSettings.GetValueOrDefault("ap_LBL_CONFIRMAR_CLAVE", "ap_LBL_CONFIRMAR_CLAVE"); }
            set { AppSettings.AddOrUpdateValue("ap_LBL_CONFIRMAR_CLAVE", value); }
        }
        public static string PASSWORDS_NO_COINCIDEN
        {
            get { return AppSettings.GetValueOrDefault("ap_NO_COINCIDEN_PASSWORDS", "ap_NO_COINCIDEN_PASSWORDS"); }
            set { AppSettings.AddOrUpdateValue("ap_NO_COINCIDEN_PASSWORDS", value); }
        }
        public static string GUARDANDO_DATOS_PERFIL
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_GUARDANDO_PERFIL", "ap_MSG_GUARDANDO_PERFIL"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_GUARDANDO_PERFIL", value); }
        }
        /// <summary>
        /// DATOS reads the short key ap_DATOS. DATOS_DE_LA_ANOTACION and DATOS_INCORRECTOS use
        /// longer keys of their own, so this entry is not shared with them.
        /// </summary>
        public static string DATOS
        {
            get { return AppSettings.GetValueOrDefault("ap_DATOS", "ap_DATOS"); }
            set { AppSettings.AddOrUpdateValue("ap_DATOS", value); }
        }
        public static string DISPOSITIVO_COMPARTIDO
        {
          get { return AppSettings.GetValueOrDefault("ap_LBL_DISPOSITIVO_COMPARTIDO", "ap_LBL_DISPOSITIVO_COMPARTIDO"); }
          set { AppSettings.AddOrUpdateValue("ap_LBL_DISPOSITIVO_COMPARTIDO", value); }
        }
        /// <summary>
        /// TIEMPO_DE_ESPERA, HORAS and MINUTOS use three separate keys. Any text shown next to a
        /// value is loaded and returned independently.
        /// </summary>
        public static string TIEMPO_DE_ESPERA
        {
            get { return AppSettings.GetValueOrDefault("ap_LBL_TIMEOUT", "ap_LBL_TIMEOUT"); }
            set { AppSettings.AddOrUpdateValue("ap_LBL_TIMEOUT", value); }
        }
        public static string HORAS
        {
            get { return AppSettings.GetValueOrDefault("ap_LBL_HORAS", "ap_LBL_HORAS"); }
            set { AppSettings.AddOrUpdateValue("ap_LBL_HORAS", value); }
        }
        public static string MINUTOS
        {
            get { return AppSettings.GetValueOrDefault("ap_LBL_MINUTOS", "ap_LBL_MINUTOS"); }
            set { AppSettings.AddOrUpdateValue("ap_LBL_MINUTOS", value); }
        }
        /// <summary>
        /// PAGINA_INICIAL and PAGINA_INICIAL_SELECCIONAR are two entries. The second key lacks the
        /// LBL segment that the first one carries.
        /// </summary>
        public static string PAGINA_INICIAL
        {
            get { return AppSettings.GetValueOrDefault("ap_LBL_PAGINA_INICIAL", "ap_LBL_PAGINA_INICIAL"); }
            set { AppSettings.AddOrUpdateValue("ap_LBL_PAGINA_INICIAL", value); }
        }
        public static string PAGINA_INICIAL_SELECCIONAR
        {
            get { return AppSettings.GetValueOrDefault("ap_PAGINA_INICIAL_SELECCIONAR", "ap_PAGINA_INICIAL_SELECCIONAR"); }
            set { AppSettings.AddOrUpdateValue("ap_PAGINA_INICIAL_SELECCIONAR", value); }
        }
        public static string PRECISION
        {
            get { return AppSettings.GetValueOrDefault("ap_LBL_PRECISION", "ap_LBL_PRECISION"); }
            set { AppSettings.AddOrUpdateValue("ap_LBL_PRECISION", value); }
        }
        public static string GEOLOCALIZANDO
        {
            get { return AppSettings.GetValueOrDefault("ap_LBL_GEOLOCALIZANDO", "ap_LBL_GEOLOCALIZANDO"); }
            set { AppSettings.AddOrUpdateValue("ap_LBL_GEOLOCALIZANDO", value); }
        }
        /// <summary>
        /// The geolocation entries use keys that do not all follow the property names.
        /// GEOLOCALIZACION_ERROR and GEOLOCALIZACION_NO_PERMITIDA read a _TITLE and _TEXT pair
        /// under another naming.
        /// </summary>
        public static string GEOLOCALIZACION_DESACTIVADA
        {
            get { return AppSettings.GetValueOrDefault("ap_LBL_GEOLOCALIZACION_DESACTIVADA", "ap_LBL_GEOLOCALIZACION_DESACTIVADA"); }
            set { AppSettings.AddOrUpdateValue("ap_LBL_GEOLOCALIZACION_DESACTIVADA", value); }
        }
        public static string GEOLOCALIZACION_ERROR
        {
            get { return AppSettings.GetValueOrDefault("ap_MENSAJE_NO_GEOLOCATION_POSSIBLE_TITLE", "ap_MENSAJE_NO_GEOLOCATION_POSSIBLE_TITLE"); }
            set { AppSettings.AddOrUpdateValue("ap_MENSAJE_NO_GEOLOCATION_POSSIBLE_TITLE", value); }
        }
        public static string GEOLOCALIZACION_NO_PERMITIDA
        {
            get { return AppSettings.GetValueOrDefault("ap_MENSAJE_NO_GEOLOCATION_POSSIBLE_TEXT", "ap_MENSAJE_NO_GEOLOCATION_POSSIBLE_TEXT"); }
            set { AppSettings.AddOrUpdateValue("ap_MENSAJE_NO_GEOLOCATION_POSSIBLE_TEXT", value); }
        }
        /// <summary>
        /// CAMARA_ORIGEN reads a key whose wording differs from the property name. Search by that
        /// key string when tracing who stores it.
        /// </summary>
        public static string CAMARA_ORIGEN
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_FUENTE_ADJUNTAR_DOCUMENTO", "ap_MSG_FUENTE_ADJUNTAR_DOCUMENTO"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_FUENTE_ADJUNTAR_DOCUMENTO", value); }
        }
        public static string CAMARA
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_CAMARA", "ap_MSG_CAMARA"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_CAMARA", value); }
        }
        public static string GALERIA
        {
          get { return AppSettings.GetValueOrDefault("ap_MSG_GALERIA", "ap_MSG_GALERIA"); }
          set { AppSettings.AddOrUpdateValue("ap_MSG_GALERIA", value); }
        }
        /// <summary>
        /// Reads and writes the same key as SIZE_IMAGEN_SUPERADO above. Assigning either property
        /// changes the text both return.
        /// </summary>
        public static string IMAGEN_TAMANYO_MAXIMO
        {
            get { return AppSettings.GetValueOrDefault("ap_MENSAJE_CONTENT_LENGTH_TOOLARGE_TEXT", "ap_MENSAJE_CONTENT_LENGTH_TOOLARGE_TEXT"); }
            set { AppSettings.AddOrUpdateValue("ap_MENSAJE_CONTENT_LENGTH_TOOLARGE_TEXT", value); }
        }
        /// <summary>
        /// The invalid-format message and its title sit under two keys ending in _TEXT and _TITLE.
        /// Each falls back to its own key when missing.
        /// </summary>
        public static string IMAGEN_FORMATO_NO_VALIDO_MSG
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_IMAGEN_INVALIDA_TEXT", "ap_MSG_IMAGEN_INVALIDA_TEXT"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_IMAGEN_INVALIDA_TEXT", value); }
        }
        public static string IMAGEN_FORMATO_NO_VALIDO_TITLE
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_IMAGEN_INVALIDA_TITLE", "ap_MSG_IMAGEN_INVALIDA_TITLE"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_IMAGEN_INVALIDA_TITLE", value); }
        }
        public static string CAMARA_NO_DISPONIBLE
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_CAMARA_NO_DISPONIBLE", "ap_MSG_CAMARA_NO_DISPONIBLE"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_CAMARA_NO_DISPONIBLE", value); }
        }
        public static string GALERIA_ACCESO_NO_PERMITIDO
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_GALERIA_ACCESO_NO_PERMITIDO", "ap_MSG_GALERIA_ACCESO_NO_PERMITIDO"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_GALERIA_ACCESO_NO_PERMITIDO", value); }
        }
        public static string COMPRIMIENDO_IMAGEN
        {
          get { return AppSettings.GetValueOrDefault("ap_MSG_COMPRIMIENDO_IMAGEN", "ap_MSG_COMPRIMIENDO_IMAGEN"); }
          set { AppSettings.AddOrUpdateValue("ap_MSG_COMPRIMIENDO_IMAGEN", value); }
        }
        /// <summary>
        /// INFORMACION, VERSION_APP and VERSION_SERVIDOR hold text entries only. Nothing here reads
        /// an actual version number; the getters just return stored text or the key.
        /// </summary>
        public static string INFORMACION
        {
            get { return AppSettings.GetValueOrDefault("ap_INFORMACION", "ap_INFORMACION"); }
            set { AppSettings.AddOrUpdateValue("ap_INFORMACION", value); }
        }
        public static string VERSION_APP
        {
            get { return AppSettings.GetValueOrDefault("ap_VERSION_APP", "ap_VERSION_APP"); }
            set { AppSettings.AddOrUpdateValue("ap_VERSION_APP", value); }
        }
        public static string VERSION_SERVIDOR
        {
            get { return AppSettings.GetValueOrDefault("ap_VERSION_SERVIDOR", "ap_VERSION_SERVIDOR"); }
            set { AppSettings.AddOrUpdateValue("ap_VERSION_SERVIDOR", value); }
        }
        public static string GUARDANDO
        {
            get { return AppSettings.GetValueOrDefault("ap_GUARDANDO", "ap_GUARDANDO"); }
            set { AppSettings.AddOrUpdateValue("ap_GUARDANDO", value); }
        }
        public static string REINICIANDO
        {
            get { return AppSettings.GetValueOrDefault("ap_REINICIANDO", "ap_REINICIANDO"); }
            set { AppSettings.AddOrUpdateValue("ap_REINICIANDO", value); }
        }
        public static string OPCIONES
        {
            get { return AppSettings.GetValueOrDefault("ap_OPCIONES", "ap_OPCIONES"); }
            set { AppSettings.AddOrUpdateValue("ap_OPCIONES", value); }
        }
        /// <summary>
        /// ACEPTAR reads ap_BTN_OK. The key's last segment differs from the property name, so a
        /// loader must use the key exactly as written.
        /// </summary>
        public static string ACEPTAR
        {
            get { return AppSettings.GetValueOrDefault("ap_BTN_OK", "ap_BTN_OK"); }
            set { AppSettings.AddOrUpdateValue("ap_BTN_OK", value); }
        }
        public static string CANCELAR
        {
            get { return AppSettings.GetValueOrDefault("ap_BTN_CANCELAR", "ap_BTN_CANCELAR"); }
            set { AppSettings.AddOrUpdateValue("ap_BTN_CANCELAR", value); }
        }
        public static string REINTENTAR
        {
            get { return AppSettings.GetValueOrDefault("ap_BTN_REINTENTAR", "ap_BTN_REINTENTAR"); }
            set { AppSettings.AddOrUpdateValue("ap_BTN_REINTENTAR", value); }
        }
        /// <summary>
        /// BUSCAR reads a key under the MSG prefix, unlike the neighbouring BTN entries. Prefixes
        /// are part of the literal and are not added by this class.
        /// </summary>
        public static string BUSCAR
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_BUSCAR", "ap_MSG_BUSCAR"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_BUSCAR", value); }
        }
        public static string VOLVER
        {
            get { return AppSettings.GetValueOrDefault("ap_BTN_VOLVER", "ap_BTN_VOLVER"); }
            set { AppSettings.AddOrUpdateValue("ap_BTN_VOLVER", value); }
        }
        public static string GUARDAR
        {
            get { return AppSettings.GetValueOrDefault("ap_BTN_GUARDAR", "ap_BTN_GUARDAR"); }
            set { AppSettings.AddOrUpdateValue("ap_BTN_GUARDAR", value); }
        }
        /// <summary>
        /// CAMPO_REQUERIDO reads a key in the plural with a _TITLE suffix, and DATOS_INCORRECTOS
        /// reads a singular key. Both must be addressed by their exact literals.
        /// </summary>
        public static string CAMPO_REQUERIDO
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_CAMPOS_REQUERIDOS_TITLE", "ap_MSG_CAMPOS_REQUERIDOS_TITLE"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_CAMPOS_REQUERIDOS_TITLE", value); }
        }
        public static string DATOS_INCORRECTOS
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_CAMPO_INVALIDO", "ap_MSG_CAMPO_INVALIDO"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_CAMPO_INVALIDO", value); }
        }
        /// <summary>
        /// ERROR, ERROR_GENERAL and ERROR_SERVIDOR further down use three different keys. Choosing
        /// one in a caller does not fall back to another when it is empty.
        /// </summary>
        public static string ERROR
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_ERROR", "ap_MSG_ERROR"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_ERROR", value); }
        }
        /// <summary>
        /// The key contains digits as part of its name. It is used verbatim like any other key;
        /// this class does not interpret it.
        /// </summary>
        public static string ERROR_GENERAL
        {
            get { return AppSettings.GetValueOrDefault("ap_500_INTERNAL_SERVER_ERROR", "ap_500_INTERNAL_SERVER_ERROR"); }
            set { AppSettings.AddOrUpdateValue("ap_500_INTERNAL_SERVER_ERROR", value); }
        }
        public static string CARGANDO_DATOS
        {
            get { return AppSettings.GetValueOrDefault("ap_CARGANDO_DATOS", "ap_CARGANDO_DATOS"); }
            set { AppSettings.AddOrUpdateValue("ap_CARGANDO_DATOS", value); }
        }
        /// <summary>
        /// SERVIDOR holds the text stored under its key, not a connection setting. Changing it
        /// affects only what this getter returns.
        /// </summary>
        public static string SERVIDOR
        {
            get { return AppSettings.GetValueOrDefault("ap_LBL_URL_SERVIDOR", "ap_LBL_URL_SERVIDOR"); }
            set { AppSettings.AddOrUpdateValue("ap_LBL_URL_SERVIDOR", value); }
        }
        public static string URL_SERVIDOR_INCORRECTA
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_ERROR_URL_SERVIDOR", "ap_MSG_ERROR_URL_SERVIDOR"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_ERROR_URL_SERVIDOR", value); }
        }
        public static string SIN_CONEXION_INTERNET
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_SIN_CONEXION_INTERNET", "ap_MSG_SIN_CONEXION_INTERNET"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_SIN_CONEXION_INTERNET", value); }
        }
        public static string SIN_CONEXION_SERVIDOR
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_SIN_CONEXION_SERVIDOR", "ap_MSG_SIN_CONEXION_SERVIDOR"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_SIN_CONEXION_SERVIDOR", value); }
        }
        /// <summary>
        /// The two SIN_CAMBIOS entries and the two DATOS_GUARDADOS entries below are _TITLE and
        /// _TEXT pairs. Callers usually need both loaded for a complete message.
        /// </summary>
        public static string SIN_CAMBIOS_TITLE
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_SIN_CAMBIOS_TITLE", "ap_MSG_SIN_CAMBIOS_TITLE"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_SIN_CAMBIOS_TITLE", value); }
        }
        public static string SIN_CAMBIOS_TEXT
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_SIN_CAMBIOS_TEXT", "ap_MSG_SIN_CAMBIOS_TEXT"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_SIN_CAMBIOS_TEXT", value); }
        }
        public static string DATOS_GUARDADOS_TITLE
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_DATOS_GUARDADOS_TITLE", "ap_MSG_DATOS_GUARDADOS_TITLE"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_DATOS_GUARDADOS_TITLE", value); }
        }
        public static string DATOS_GUARDADOS_TEXT
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_DATOS_GUARDADOS_TEXT", "ap_MSG_DATOS_GUARDADOS_TEXT"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_DATOS_GUARDADOS_TEXT", value); }
        }
        /// <summary>
        /// The reset group uses four keys whose names differ from the property names: LBL_RESETEAR,
        /// the two CONFIRMACION_RESET keys and EXITO_RESET_TEXT. Each is independent.
        /// </summary>
        public static string REINICIAR_VALORES
        {
            get { return AppSettings.GetValueOrDefault("ap_LBL_RESETEAR", "ap_LBL_RESETEAR"); }
            set { AppSettings.AddOrUpdateValue("ap_LBL_RESETEAR", value); }
        }
        public static string REINICIAR_VALORES_CONFIRMACION_TITULO
        {
            get { return AppSettings.GetValueOrDefault("ap_CONFIRMACION_RESET_TITLE", "ap_CONFIRMACION_RESET_TITLE"); }
            set { AppSettings.AddOrUpdateValue("ap_CONFIRMACION_RESET_TITLE", value); }
        }
        public static string REINICIAR_VALORES_CONFIRMACION_TEXTO
        {
            get { return AppSettings.GetValueOrDefault("ap_CONFIRMACION_RESET_TEXT", "ap_CONFIRMACION_RESET_TEXT"); }
            set { AppSettings.AddOrUpdateValue("ap_CONFIRMACION_RESET_TEXT", value); }
        }
        public static string REINICIADOS_VALORES
        {
            get { return AppSettings.GetValueOrDefault("ap_EXITO_RESET_TEXT", "ap_EXITO_RESET_TEXT"); }
            set { AppSettings.AddOrUpdateValue("ap_EXITO_RESET_TEXT", value); }
        }
        public static string CERRANDO_SESION
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_REALIZANDO_LOGOUT", "ap_MSG_REALIZANDO_LOGOUT"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_REALIZANDO_LOGOUT", value); }
        }
        /// <summary>
        /// HABILITAR_ENVIO_LOGS and HABILITAR_ENVIO_MSG read keys that differ only in the LBL
        /// versus MSG segment, so a typo in a loader can easily fill the wrong one.
        /// </summary>
        public static string HABILITAR_ENVIO_LOGS
        {
            get { return AppSettings.GetValueOrDefault("ap_LBL_HABILITAR_ENVIO_LOGS", "ap_LBL_HABILITAR_ENVIO_LOGS"); }
            set { AppSettings.AddOrUpdateValue("ap_LBL_HABILITAR_ENVIO_LOGS", value); }
        }
        public static string HABILITAR_ENVIO_MSG
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_HABILITAR_ENVIO_LOGS", "ap_MSG_HABILITAR_ENVIO_LOGS"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_HABILITAR_ENVIO_LOGS", value); }
        }
        public static string WEB_API_NO_DISPONIBLE
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_WEB_API_NO_DISPONIBLE", "ap_MSG_WEB_API_NO_DISPONIBLE"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_WEB_API_NO_DISPONIBLE", value); }
        }
        public static string COMPROBANDO_VERSION
        {
            get { return AppSettings.GetValueOrDefault("ap_MSG_COMPROBANDO_VERSION", "ap_MSG_COMPROBANDO_VERSION"); }
            set { AppSettings.AddOrUpdateValue("ap_MSG_COMPROBANDO_VERSION", value); }
        }
        /// <summary>
        /// Like ERROR_GENERAL, this key embeds digits. It is matched only as a string, with no
        /// numeric meaning in this class.
        /// </summary>
        public static string NO_AUTORIZADO
        {
            get { return AppSettings.GetValueOrDefault("ap_401_UNAUTHORIZED", "ap_401_UNAUTHORIZED"); }
            set { AppSettings.AddOrUpdateValue("ap_401_UNAUTHORIZED", value); }
        }
        /// <summary>
        /// The four FECHA_ and HORA_ start and end entries are separate keys. A missing one shows
        /// its own key even when the others are loaded.
        /// </summary>
        public static string FECHA_INICIO
        {
          get { return AppSettings.GetValueOrDefault("ap_FECHA_INICIO", "ap_FECHA_INICIO"); }
          set { AppSettings.AddOrUpdateValue("ap_FECHA_INICIO", value); }
        }
        public static string FECHA_FIN
        {
          get { return AppSettings.GetValueOrDefault("ap_FECHA_FIN", "ap_FECHA_FIN"); }
          set { AppSettings.AddOrUpdateValue("ap_FECHA_FIN", value); }
        }
        public static string HORA_INICIO
        {
          get { return AppSettings.GetValueOrDefault("ap_HORA_INICIO", "ap_HORA_INICIO"); }
          set { AppSettings.AddOrUpdateValue("ap_HORA_INICIO", value); }
        }
        public static string HORA_FIN
        {
          get { return AppSettings.GetValueOrDefault("ap_HORA_FIN", "ap_HORA_FIN"); }
          set { AppSettings.AddOrUpdateValue("ap_HORA_FIN", value); }
        }
        public static string ULTIMO_MARCAJE
        {
          get { return AppSettings.GetValueOrDefault("ap_ULTIMO_MARCAJE", "ap_ULTIMO_MARCAJE"); }
          set { AppSettings.AddOrUpdateValue("ap_ULTIMO_MARCAJE", value); }
        }
        public static string BLOC
        {
          get { return AppSettings.GetValueOrDefault("ap_MENU_BLOC", "ap_MENU_BLOC"); }
          set { AppSettings.AddOrUpdateValue("ap_MENU_BLOC", value); }
        }
        public static string INCIDENCIA_DIARIA
        {
          get { return AppSettings.GetValueOrDefault("ap_INCIDENCIA_DIARIA", "ap_INCIDENCIA_DIARIA"); }
          set { AppSettings.AddOrUpdateValue("ap_INCIDENCIA_DIARIA", value); }
        }
        public static string INCIDENCIA_HORARIA
        {
          get { return AppSettings.GetValueOrDefault("ap_INCIDENCIA_HORARIA", "ap_INCIDENCIA_HORARIA"); }
          set { AppSettings.AddOrUpdateValue("ap_INCIDENCIA_HORARIA", value); }
        }
        public static string MAIL
        {
          get { return AppSettings.GetValueOrDefault("ap_MAIL", "ap_MAIL"); }
          set { AppSettings.AddOrUpdateValue("ap_MAIL", value); }
        }
        public static string COMEDOR
        {
          get { return AppSettings.GetValueOrDefault("ap_COMEDOR", "ap_COMEDOR"); }
          set { AppSettings.AddOrUpdateValue("ap_COMEDOR", value); }
        }
        public static string ACCESO
        {
          get { return AppSettings.GetValueOrDefault("ap_ACCESO", "ap_ACCESO"); }
          set { AppSettings.AddOrUpdateValue("ap_ACCESO", value); }
        }
        public static string ESTADO
        {
          get { return AppSettings.GetValueOrDefault("ap_ESTADO", "ap_ESTADO"); }
          set { AppSettings.AddOrUpdateValue("ap_ESTADO", value); }
        }
        /// <summary>
        /// ESTADOS_PREDEFINIDOS is a single string entry. Any list a caller builds from it is not
        /// produced here; the getter returns one text value.
        /// </summary>
        public static string ESTADOS_PREDEFINIDOS
        {
          get { return AppSettings.GetValueOrDefault("ap_ESTADOS_PREDEFINIDOS", "ap_ESTADOS_PREDEFINIDOS"); }
          set { AppSettings.AddOrUpdateValue("ap_ESTADOS_PREDEFINIDOS", value); }
        }
        public static string COMENTARIO_ESTADO_LONGITUD_NO_PERMITIDA
        {
            get { return AppSettings.GetValueOrDefault("ap_EXCEDE_LONGITUD_COMENTARIO_ESTADO", "ap_EXCEDE_LONGITUD_COMENTARIO_ESTADO"); }
            set { AppSettings.AddOrUpdateValue("ap_EXCEDE_LONGITUD_COMENTARIO_ESTADO", value); }
        }
        /// <summary>
        /// The availability entries that follow, DISPONIBLE through VIAJE, each read a short key of
        /// their own. Nothing groups them in the store, so each must be written individually.
        /// </summary>
        public static string DISPONIBLE
        {
          get { return AppSettings.GetValueOrDefault("ap_DISPONIBLE", "ap_DISPONIBLE"); }
          set { AppSettings.AddOrUpdateValue("ap_DISPONIBLE", value); }
        }
        public static string NO_DISPONIBLE
        {
          get { return AppSettings.GetValueOrDefault("ap_NO_DISPONIBLE", "ap_NO_DISPONIBLE"); }
          set { AppSettings.AddOrUpdateValue("ap_NO_DISPONIBLE", value); }
        }
        public static string AUSENTE
        {
          get { return AppSettings.GetValueOrDefault("ap_AUSENTE", "ap_AUSENTE"); }
          set { AppSettings.AddOrUpdateValue("ap_AUSENTE", value); }
        }
        public static string REUNIDO
        {
          get { return AppSettings.GetValueOrDefault("ap_REUNIDO", "ap_REUNIDO"); }
          set { AppSettings.AddOrUpdateValue("ap_REUNIDO", value); }
        }
        public static string TELETRABAJO
        {
          get { return AppSettings.GetValueOrDefault("ap_TELETRABAJO", "ap_TELETRABAJO"); }
          set { AppSettings.AddOrUpdateValue("ap_TELETRABAJO", value); }
        }
        public static string VACACIONES
        {
          get { return AppSettings.GetValueOrDefault("ap_VACACIONES", "ap_VACACIONES"); }
          set { AppSettings.AddOrUpdateValue("ap_VACACIONES", value); }
        }
        public static string VIAJE
        {
          get { return AppSettings.GetValueOrDefault("ap_VIAJE", "ap_VIAJE"); }
          set { AppSettings.AddOrUpdateValue("ap_VIAJE", value); }
        }
        public static string SIN_PERMISO_CAMBIAR_FOTO
        {
          get { return AppSettings.GetValueOrDefault("ap_SIN_PERMISO_CAMBIAR_FOTO", "ap_SIN_PERMISO_CAMBIAR_FOTO"); }
          set { AppSettings.AddOrUpdateValue("ap_SIN_PERMISO_CAMBIAR_FOTO", value); }
        }
        public static string PERSONAS_PRESENTES
        {
          get { return AppSettings.GetValueOrDefault("ap_MENU_PERSONAS_PRESENTES", "ap_MENU_PERSONAS_PRESENTES"); }
          set { AppSettings.AddOrUpdateValue("ap_MENU_PERSONAS_PRESENTES", value); }
        }
        public static string ERROR_LANZANDO_LISTADO_PRESENTES
        {
          get { return AppSettings.GetValueOrDefault("ap_MSG_ERROR_LANZANDO_LISTADO_PRESENTES", "ap_MSG_ERROR_LANZANDO_LISTADO_PRESENTES"); }
          set { AppSettings.AddOrUpdateValue("ap_MSG_ERROR_LANZANDO_LISTADO_PRESENTES", value); }
        }
        /// <summary>
        /// PENDIENTES and PENDIENTE further down differ by one letter in both name and key, and are
        /// separate entries.
        /// </summary>
        public static string PENDIENTES
        {
          get { return AppSettings.GetValueOrDefault("ap_PENDIENTES", "ap_PENDIENTES"); }
          set { AppSettings.AddOrUpdateValue("ap_PENDIENTES", value); }
        }
        /// <summary>
        /// CONFIRMADOS reads ap_CONFIRMADOS, CONFIRMAR reads ap_CONFIRMAR, and CONFIRMAR_ELIMINAR
        /// reads a third key. Similar names never share storage here.
        /// </summary>
        public static string CONFIRMADOS
        {
          get { return AppSettings.GetValueOrDefault("ap_CONFIRMADOS", "ap_CONFIRMADOS"); }
          set { AppSettings.AddOrUpdateValue("ap_CONFIRMADOS", value); }
        }
        public static string SIN_PERSONAS_PUNTO_REUNION
        {
          get { return AppSettings.GetValueOrDefault("ap_SIN_PERSONAS_PUNTO_REUNION", "ap_SIN_PERSONAS_PUNTO_REUNION"); }
          set { AppSettings.AddOrUpdateValue("ap_SIN_PERSONAS_PUNTO_REUNION", value); }
        }
        public static string RUTA_NO_CONFIGURADA
        {
          get { return AppSettings.GetValueOrDefault("ap_RUTA_NO_CONFIGURADA", "ap_RUTA_NO_CONFIGURADA"); }
          set { AppSettings.AddOrUpdateValue("ap_RUTA_NO_CONFIGURADA", value); }
        }
        public static string SIN_PERSONAS_FILTRO
        {
          get { return AppSettings.GetValueOrDefault("ap_SIN_PERSONAS_FILTRO", "ap_SIN_PERSONAS_FILTRO"); }
          set { AppSettings.AddOrUpdateValue("ap_SIN_PERSONAS_FILTRO", value); }
        }
        public static string SIN_PERSONAS_ASOCIADAS
        {
          get { return AppSettings.GetValueOrDefault("ap_SIN_PERSONAS_ASOCIADAS", "ap_SIN_PERSONAS_ASOCIADAS"); }
          set { AppSettings.AddOrUpdateValue("ap_SIN_PERSONAS_ASOCIADAS", value); }
        }
        public static string ERROR_MARCAJE_CONFIRMACION
        {
          get { return AppSettings.GetValueOrDefault("ap_ERROR_MARCAJE_CONFIRMACION", "ap_ERROR_MARCAJE_CONFIRMACION"); }
          set { AppSettings.AddOrUpdateValue("ap_ERROR_MARCAJE_CONFIRMACION", value); }
        }
        public static string ERROR_ELIMINAR_MARCAJE
        {
          get { return AppSettings.GetValueOrDefault("ap_ERROR_ELIMINAR_MARCAJE", "ap_ERROR_ELIMINAR_MARCAJE"); }
          set { AppSettings.AddOrUpdateValue("ap_ERROR_ELIMINAR_MARCAJE", value); }
        }
        public static string CONFIRMAR
        {
          get { return AppSettings.GetValueOrDefault("ap_CONFIRMAR", "ap_CONFIRMAR"); }
          set { AppSettings.AddOrUpdateValue("ap_CONFIRMAR", value); }
        }
        public static string PENDIENTE
        {
          get { return AppSettings.GetValueOrDefault("ap_PENDIENTE", "ap_PENDIENTE"); }
          set { AppSettings.AddOrUpdateValue("ap_PENDIENTE", value); }
        }
        public static string OPERACION_CANCELADA
        {
          get { return AppSettings.GetValueOrDefault("ap_OPERACION_CANCELADA", "ap_OPERACION_CANCELADA"); }
          set { AppSettings.AddOrUpdateValue("ap_OPERACION_CANCELADA", value); }
        }
        public static string AGENDA
        {
          get { return AppSettings.GetValueOrDefault("ap_MENU_AGENDA", "ap_MENU_AGENDA"); }
          set { AppSettings.AddOrUpdateValue("ap_MENU_AGENDA", value); }
        }
        public static string DIA_COMPLETO
        {
          get { return AppSettings.GetValueOrDefault("ap_DIA_COMPLETO", "ap_DIA_COMPLETO"); }
          set { AppSettings.AddOrUpdateValue("ap_DIA_COMPLETO", value); }
        }
        public static string SOLICITUD
        {
          get { return AppSettings.GetValueOrDefault("ap_SOLICITUD", "ap_SOLICITUD"); }
          set { AppSettings.AddOrUpdateValue("ap_SOLICITUD", value); }
        }
        /// <summary>
        /// The date-range and hour-range messages use two keys. A caller validating both needs both
        /// entries to show stored text.
        /// </summary>
        public static string RANGO_FECHAS_INCORRECTO
        {
          get { return AppSettings.GetValueOrDefault("ap_RANGO_FECHAS_INCORRECTO", "ap_RANGO_FECHAS_INCORRECTO"); }
          set { AppSettings.AddOrUpdateValue("ap_RANGO_FECHAS_INCORRECTO", value); }
        }
        public static string RANGO_HORAS_INCORRECTO
        {
          get { return AppSettings.GetValueOrDefault("ap_RANGO_HORAS_INCORRECTO", "ap_RANGO_HORAS_INCORRECTO"); }
          set { AppSettings.AddOrUpdateValue("ap_RANGO_HORAS_INCORRECTO", value); }
        }
        public static string REALIZANDO_SOLICITUD
        {
          get { return AppSettings.GetValueOrDefault("ap_REALIZANDO_SOLICITUD", "ap_REALIZANDO_SOLICITUD"); }
          set { AppSettings.AddOrUpdateValue("ap_REALIZANDO_SOLICITUD", value); }
        }
        public static string FECHA_FIN_OBLIGADA
        {
          get { return AppSettings.GetValueOrDefault("ap_FECHA_FIN_OBLIGADA", "ap_FECHA_FIN_OBLIGADA"); }
          set { AppSettings.AddOrUpdateValue("ap_FECHA_FIN_OBLIGADA", value); }
        }
        public static string FILTRO
        {
          get { return AppSettings.GetValueOrDefault("ap_FILTRO", "ap_FILTRO"); }
          set { AppSettings.AddOrUpdateValue("ap_FILTRO", value); }
        }
        public static string DATOS_DE_LA_ANOTACION
        {
          get { return AppSettings.GetValueOrDefault("ap_DATOS_DE_LA_ANOTACION", "ap_DATOS_DE_LA_ANOTACION"); }
          set { AppSettings.AddOrUpdateValue("ap_DATOS_DE_LA_ANOTACION", value); }
        }
        public static string ANOTACION
        {
          get { return AppSettings.GetValueOrDefault("ap_ANOTACION", "ap_ANOTACION"); }
          set { AppSettings.AddOrUpdateValue("ap_ANOTACION", value); }
        }
        public static string DETALLE
        {
          get { return AppSettings.GetValueOrDefault("ap_DETALLE", "ap_DETALLE"); }
          set { AppSettings.AddOrUpdateValue("ap_DETALLE", value); }
        }
        /// <summary>
        /// The status entries here, SOLICITADO through JUSTIFICADA, are plain texts under separate
        /// keys. This class keeps no link between them and any status value.
        /// </summary>
        public static string SOLICITADO
        {
          get { return AppSettings.GetValueOrDefault("ap_SOLICITADO", "ap_SOLICITADO"); }
          set { AppSettings.AddOrUpdateValue("ap_SOLICITADO", value); }
        }
        public static string PENDIENTE_VALIDAR
        {
          get { return AppSettings.GetValueOrDefault("ap_PENDIENTE_VALIDAR", "ap_PENDIENTE_VALIDAR"); }
          set { AppSettings.AddOrUpdateValue("ap_PENDIENTE_VALIDAR", value); }
        }
        public static string PENDIENTE_JUSTIFICAR
        {
          get { return AppSettings.GetValueOrDefault("ap_PENDIENTE_JUSTIFICAR", "ap_PENDIENTE_JUSTIFICAR"); }
          set { AppSettings.AddOrUpdateValue("ap_PENDIENTE_JUSTIFICAR", value); }
        }
        /// <summary>
        /// APROBADA and APROBADAS, like ELIMINADA/ELIMINADAS and DENEGADA/DENEGADAS below, are
        /// singular and plural pairs with distinct keys. Loading only one form leaves the other
        /// showing its key.
        /// </summary>
        public static string APROBADA
        {
          get { return AppSettings.GetValueOrDefault("ap_APROBADA", "ap_APROBADA"); }
          set { AppSettings.AddOrUpdateValue("ap_APROBADA", value); }
        }
        public static string ESTADO_DE_LA_ANOTACION
        {
          get { return AppSettings.GetValueOrDefault("ap_ESTADO_DE_LA_ANOTACION", "ap_ESTADO_DE_LA_ANOTACION"); }
          set { AppSettings.AddOrUpdateValue("ap_ESTADO_DE_LA_ANOTACION", value); }
        }
        public static string HISTORICO
        {
          get { return AppSettings.GetValueOrDefault("ap_HISTORICO", "ap_HISTORICO"); }
          set { AppSettings.AddOrUpdateValue("ap_HISTORICO", value); }
        }
        public static string JUSTIFICADA
        {
          get { return AppSettings.GetValueOrDefault("ap_JUSTIFICADA", "ap_JUSTIFICADA"); }
          set { AppSettings.AddOrUpdateValue("ap_JUSTIFICADA", value); }
        }
        public static string ELIMINAR
        {
          get { return AppSettings.GetValueOrDefault("ap_ELIMINAR", "ap_ELIMINAR"); }
          set { AppSettings.AddOrUpdateValue("ap_ELIMINAR", value); }
        }
        public static string CONFIRMAR_ELIMINAR
        {
          get { return AppSettings.GetValueOrDefault("ap_CONFIRMAR_ELIMINAR", "ap_CONFIRMAR_ELIMINAR"); }
          set { AppSettings.AddOrUpdateValue("ap_CONFIRMAR_ELIMINAR", value); }
        }
        /// <summary>
        /// SI and NO use the shortest keys in the class. They follow the same key-as-default rule,
        /// so with nothing stored they return "ap_SI" and "ap_NO".
        /// </summary>
        public static string SI
        {
          get { return AppSettings.GetValueOrDefault("ap_SI", "ap_SI"); }
          set { AppSettings.AddOrUpdateValue("ap_SI", value); }
        }
        public static string NO
        {
          get { return AppSettings.GetValueOrDefault("ap_NO", "ap_NO"); }
          set { AppSettings.AddOrUpdateValue("ap_NO", value); }
        }
        public static string MIS_VALIDACIONES
        {
          get { return AppSettings.GetValueOrDefault("ap_MIS_VALIDACIONES", "ap_MIS_VALIDACIONES"); }
          set { AppSettings.AddOrUpdateValue("ap_MIS_VALIDACIONES", value); }
        }
        public static string GRUPO_HORARIO
        {
          get { return AppSettings.GetValueOrDefault("ap_GRUPO_HORARIO", "ap_GRUPO_HORARIO"); }
          set { AppSettings.AddOrUpdateValue("ap_GRUPO_HORARIO", value); }
        }
        public static string VALOR
        {
          get { return AppSettings.GetValueOrDefault("ap_VALOR", "ap_VALOR"); }
          set { AppSettings.AddOrUpdateValue("ap_VALOR", value); }
        }
        public static string ELIMINADA
        {
          get { return AppSettings.GetValueOrDefault("ap_ELIMINADA", "ap_ELIMINADA"); }
          set { AppSettings.AddOrUpdateValue("ap_ELIMINADA", value); }
        }
        public static string DENEGADA
        {
          get { return AppSettings.GetValueOrDefault("ap_DENEGADA", "ap_DENEGADA"); }
          set { AppSettings.AddOrUpdateValue("ap_DENEGADA", value); }
        }
        public static string APROBADAS
        {
          get { return AppSettings.GetValueOrDefault("ap_APROBADAS", "ap_APROBADAS"); }
          set { AppSettings.AddOrUpdateValue("ap_APROBADAS", value); }
        }
        public static string DENEGADAS
        {
          get { return AppSettings.GetValueOrDefault("ap_DENEGADAS", "ap_DENEGADAS"); }
          set { AppSettings.AddOrUpdateValue("ap_DENEGADAS", value); }
        }
        public static string ELIMINADAS
        {
          get { return AppSettings.GetValueOrDefault("ap_ELIMINADAS", "ap_ELIMINADAS"); }
          set { AppSettings.AddOrUpdateValue("ap_ELIMINADAS", value); }
        }
        public static string TODAS
        {
          get { return AppSettings.GetValueOrDefault("ap_TODAS", "ap_TODAS"); }
          set { AppSettings.AddOrUpdateValue("ap_TODAS", value); }
        }
        public static string SIN_SOLICITUDES_FILTRO
        {
          get { return AppSettings.GetValueOrDefault("ap_SIN_SOLICITUDES_FILTRO", "ap_SIN_SOLICITUDES_FILTRO"); }
          set { AppSettings.AddOrUpdateValue("ap_SIN_SOLICITUDES_FILTRO", value); }
        }
        public static string MARCAJE
        {
          get { return AppSettings.GetValueOrDefault("ap_MARCAJE", "ap_MARCAJE"); }
          set { AppSettings.AddOrUpdateValue("ap_MARCAJE", value); }
        }
        /// <summary>
        /// Long key names are used exactly as written. The getter passes the whole literal to the
        /// store with no shortening or case change.
        /// </summary>
        public static string VALIDACIONES_FECHA_ANOTACION_RANGO_HORAS
        {
          get { return AppSettings.GetValueOrDefault("ap_VALIDACIONES_FECHA_ANOTACION_RANGO_HORAS", "ap_VALIDACIONES_FECHA_ANOTACION_RANGO_HORAS"); }
          set { AppSettings.AddOrUpdateValue("ap_VALIDACIONES_FECHA_ANOTACION_RANGO_HORAS", value); }
        }
        public static string CONTADOR
        {
          get { return AppSettings.GetValueOrDefault("ap_CONTADOR", "ap_CONTADOR"); }
          set { AppSettings.AddOrUpdateValue("ap_CONTADOR", value); }
        }
        public static string MIS_VARIABLES
        {
          get { return AppSettings.GetValueOrDefault("ap_MIS_VARIABLES", "ap_MIS_VARIABLES"); }
          set { AppSettings.AddOrUpdateValue("ap_MIS_VARIABLES", value); }
        }
        public static string ACTUALIZADO_A
        {
          get { return AppSettings.GetValueOrDefault("ap_ACTUALIZADO_A", "ap_ACTUALIZADO_A"); }
          set { AppSettings.AddOrUpdateValue("ap_ACTUALIZADO_A", value); }
        }
        /// <summary>
        /// The key carries an ERROR segment the property name lacks. Loaders must include it for
        /// the value to be found.
        /// </summary>
        public static string OBLIGADO_CAMBIAR_INCIDENCIA
        {
          get { return AppSettings.GetValueOrDefault("ap_ERROR_OBLIGADO_CAMBIAR_INCIDENCIA", "ap_ERROR_OBLIGADO_CAMBIAR_INCIDENCIA"); }
          set { AppSettings.AddOrUpdateValue("ap_ERROR_OBLIGADO_CAMBIAR_INCIDENCIA", value); }
        }
        public static string VALIDACION
        {
          get { return AppSettings.GetValueOrDefault("ap_VALIDACION", "ap_VALIDACION"); }
          set { AppSettings.AddOrUpdateValue("ap_VALIDACION", value); }
        }
        public static string SELECCION
        {
          get { return AppSettings.GetValueOrDefault("ap_SELECCION", "ap_SELECCION"); }
          set { AppSettings.AddOrUpdateValue("ap_SELECCION", value); }
        }
        /// <summary>
        /// PENDIENTE_ELIMINADO_ABREV and PENDIENTE_ELIMINAR further down are two separate keys, not
        /// a short and a full form of one entry.
        /// </summary>
        public static string PENDIENTE_ELIMINADO_ABREV
        {
          get { return AppSettings.GetValueOrDefault("ap_PENDIENTE_ELIMINADO_ABREV", "ap_PENDIENTE_ELIMINADO_ABREV"); }
          set { AppSettings.AddOrUpdateValue("ap_PENDIENTE_ELIMINADO_ABREV", value); }
        }
        public static string APROBAR
        {
          get { return AppSettings.GetValueOrDefault("ap_APROBAR", "ap_APROBAR"); }
          set { AppSettings.AddOrUpdateValue("ap_APROBAR", value); }
        }
        public static string DENEGAR
        {
          get { return AppSettings.GetValueOrDefault("ap_DENEGAR", "ap_DENEGAR"); }
          set { AppSettings.AddOrUpdateValue("ap_DENEGAR", value); }
        }
        public static string ERROR_VALIDACION_MASIVA
        {
          get { return AppSettings.GetValueOrDefault("ap_ERROR_VALIDACION_MASIVA", "ap_ERROR_VALIDACION_MASIVA"); }
          set { AppSettings.AddOrUpdateValue("ap_ERROR_VALIDACION_MASIVA", value); }
        }
        public static string ELIMINANDO_ANOTACION
        {
          get { return AppSettings.GetValueOrDefault("ap_ELIMINANDO_ANOTACION", "ap_ELIMINANDO_ANOTACION"); }
          set { AppSettings.AddOrUpdateValue("ap_ELIMINANDO_ANOTACION", value); }
        }
        public static string  LOCALIZACION
        {
          get { return AppSettings.GetValueOrDefault("ap_LOCALIZACION", "ap_LOCALIZACION"); }
          set { AppSettings.AddOrUpdateValue("ap_LOCALIZACION", value); }
        }
        public static string PENDIENTE_ELIMINAR
        {
          get { return AppSettings.GetValueOrDefault("ap_PENDIENTE_ELIMINAR", "ap_PENDIENTE_ELIMINAR"); }
          set { AppSettings.AddOrUpdateValue("ap_PENDIENTE_ELIMINAR", value); }
        }
        /// <summary>
        /// OPEN_ID_PARAMETER_ERROR is a text entry like the rest. Its getter only reads the store
        /// and does nothing with any login parameters.
        /// </summary>
        public static string OPEN_ID_PARAMETER_ERROR 
        {
          get { return AppSettings.GetValueOrDefault("ap_OPEN_ID_PARAMETER_ERROR", "ap_OPEN_ID_PARAMETER_ERROR"); }
          set { AppSettings.AddOrUpdateValue("ap_OPEN_ID_PARAMETER_ERROR", value); }
        }
        public static string POLITICA_PRIVACIDAD
        {
            get { return AppSettings.GetValueOrDefault("ap_POLITICA_PRIVACIDAD", "ap_POLITICA_PRIVACIDAD"); }
            set { AppSettings.AddOrUpdateValue("ap_POLITICA_PRIVACIDAD", value); }
        }
        public static string TOKEN_EXPIRED
        {
            get { return AppSettings.GetValueOrDefault("ap_TOKEN_EXPIRED", "ap_TOKEN_EXPIRED"); }
            set { AppSettings.AddOrUpdateValue("ap_TOKEN_EXPIRED", value); }
        }
        /// <summary>
        /// LINK and the three INFO_LINK entries read four independent keys. LINK's key has a menu
        /// segment the others lack.
        /// </summary>
        public static string LINK
        {
            get { return AppSettings.GetValueOrDefault("ap_MENU_LINK", "ap_MENU_LINK"); }
            set { AppSettings.AddOrUpdateValue("ap_MENU_LINK", value); }
        }
        public static string INFO_LINK_DOWNLOAD
        {
            get { return AppSettings.GetValueOrDefault("ap_INFO_LINK_DOWNLOAD", "ap_INFO_LINK_DOWNLOAD"); }
            set { AppSettings.AddOrUpdateValue("ap_INFO_LINK_DOWNLOAD", value); }
        }
        public static string INFO_LINK_OPENING
        {
            get { return AppSettings.GetValueOrDefault("ap_INFO_LINK_OPENING", "ap_INFO_LINK_OPENING"); }
            set { AppSettings.AddOrUpdateValue("ap_INFO_LINK_OPENING", value); }
        }
        public static string INFO_LINK_OPENED
        {
            get { return AppSettings.GetValueOrDefault("ap_INFO_LINK_OPENED", "ap_INFO_LINK_OPENED"); }
            set { AppSettings.AddOrUpdateValue("ap_INFO_LINK_OPENED", value); }
        }

        public static string ERROR_OBTENIENDO_POLITICAS_PRIVACIDAD
        {
            get { return AppSettings.GetValueOrDefault("ap_ERROR_OBTENIENDO_POLITICAS_PRIVACIDAD", "ap_ERROR_OBTENIENDO_POLITICAS_PRIVACIDAD"); }
            set { AppSettings.AddOrUpdateValue("ap_ERROR_OBTENIENDO_POLITICAS_PRIVACIDAD", value); }
        }

        /// <summary>
        /// This key and the three below mix lower and upper case after the prefix. A loader should
        /// write each key with exactly this casing so that it addresses the same entry this getter
        /// reads.
        /// </summary>
        public static string PoliticaPrivacidadPDFPath_PathNoConfigurado
        {
            get { return AppSettings.GetValueOrDefault("ap_error_PoliticaPrivacidadPDFPath_PathNoConfigurado", "ap_error_PoliticaPrivacidadPDFPath_PathNoConfigurado"); }
            set { AppSettings.AddOrUpdateValue("ap_error_PoliticaPrivacidadPDFPath_PathNoConfigurado", value); }
        }
        public static string PoliticaPrivacidadPDFPath_ValorDeConfiguracionNullOrEmpty
        {
            get { return AppSettings.GetValueOrDefault("ap_error_PoliticaPrivacidadPDFPath_ValorDeConfiguracionNullOrEmpty", "ap_error_PoliticaPrivacidadPDFPath_ValorDeConfiguracionNullOrEmpty"); }
            set { AppSettings.AddOrUpdateValue("ap_error_PoliticaPrivacidadPDFPath_ValorDeConfiguracionNullOrEmpty", value); }
        }
        public static string PoliticaPrivacidadPDFPath_ElArchivoConfiguradoNoExiste
        {
            get { return AppSettings.GetValueOrDefault("ap_error_PoliticaPrivacidadPDFPath_ElArchivoConfiguradoNoExiste", "ap_error_PoliticaPrivacidadPDFPath_ElArchivoConfiguradoNoExiste"); }
            set { AppSettings.AddOrUpdateValue("ap_error_PoliticaPrivacidadPDFPath_ElArchivoConfiguradoNoExiste", value); }
        }
        public static string PoliticaPrivacidadPDFPath_tamanyoExcedeElValorPermitidoEnConfiguracion
        {
            get { return AppSettings.GetValueOrDefault("ap_error_PoliticaPrivacidadPDFPath_tamanyoExcedeElValorPermitidoEnConfiguracion", "ap_error_PoliticaPrivacidadPDFPath_tamanyoExcedeElValorPermitidoEnConfiguracion"); }
            set { AppSettings.AddOrUpdateValue("ap_error_PoliticaPrivacidadPDFPath_tamanyoExcedeElValorPermitidoEnConfiguracion", value); }
        }

        public static string ERROR_SERVIDOR
        {
          get { return AppSettings.GetValueOrDefault("ap_MSG_ERROR_SERVIDOR", "ap_MSG_ERROR_SERVIDOR"); }
          set { AppSettings.AddOrUpdateValue("ap_MSG_ERROR_SERVIDOR", value); }
        }
        /// <summary>
        /// DESCONFIRMAR_TODOS and DESCONFIRMAR_TODOS_MENSAJE are separate entries. The message key
        /// only adds a suffix and shares no storage with the shorter one.
        /// </summary>
        public static string DESCONFIRMAR_TODOS
        {
          get { return AppSettings.GetValueOrDefault("ap_DESCONFIRMAR_TODOS", "ap_DESCONFIRMAR_TODOS"); }
          set { AppSettings.AddOrUpdateValue("ap_DESCONFIRMAR_TODOS", value); }
        }
        public static string DESCONFIRMAR_TODOS_MENSAJE
        {
          get { return AppSettings.GetValueOrDefault("ap_DESCONFIRMAR_TODOS_MENSAJE", "ap_DESCONFIRMAR_TODOS_MENSAJE"); }
          set { AppSettings.AddOrUpdateValue("ap_DESCONFIRMAR_TODOS_MENSAJE", value); }
        }
        /// <summary>
        /// Writes any key, including keys no property covers, so text can be stored by key alone.
        /// When the key matches a property's literal, that property returns the new value on its
        /// next read.
        /// </summary>
        public static void AddOrUpdateSettings(string key, string value)
        {
            // Both null and empty keys are rejected, and both throw ArgumentNullException rather
            // than ArgumentException. Callers catching exceptions should expect that type for an
            // empty key too.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // Goes through AppSettings like the properties, so a store assigned through the setter
            // also receives these writes.
            AppSettings.AddOrUpdateValue(key, value);
        }
        /// <summary>
        /// Reads any key with the key itself as the fallback. Unlike the properties, it also maps a
        /// stored empty string back to the key, so the result is never empty for a non-empty key.
        /// </summary>
        public static string GetTextosSettingsValue(string key)
        {
            // The same guard as the writer: a null or empty key throws ArgumentNullException
            // before the store is touched.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            // For a key with no stored value, the library returns the supplied default, so
            // GetTextosSettingsValue("ap_X") yields "ap_X" when nothing was written for it.
            var result = AppSettings.GetValueOrDefault(key, key);

            // Handles a stored empty string. After AddOrUpdateSettings("ap_MENU", ""), MENU
            // returns "", but this method returns "ap_MENU" because of this check.
            if (string.IsNullOrEmpty(result))
            {
                return key;
            }

            return result;
        }
        /// <summary>
        /// Reads any key with a default chosen by the caller, which lets a caller detect a missing
        /// entry by passing, for example, an empty default. A stored empty string is returned as
        /// empty, with no key substitution.
        /// </summary>
        public static string GetValueOrDefault(string key, string default_)
        {
          // The key is checked the same way as in the other helpers; the default is passed through
          // unchecked.
          if (string.IsNullOrEmpty(key))
          {
            throw new ArgumentNullException(nameof(key));
          }

          // Delegates to the store's own GetValueOrDefault through AppSettings, so this method,
          // the properties and the other helpers all see the same entries.
          return AppSettings.GetValueOrDefault(key, default_);
        }

    }
}
