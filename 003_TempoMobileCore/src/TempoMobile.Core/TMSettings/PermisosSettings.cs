/*
 * Keeps each user permission as a boolean in the device settings store, reached through the
 * Plugin.Settings ISettings abstraction. When the class is first used, each permission's storage
 * key is read from the KeySettingsAttribute on the matching ePermisos value, and each public bool
 * property then reads or writes under its key on every access. The store comes lazily from
 * CrossSettings.Current unless a caller assigns AppSettings first, which lets another ISettings
 * implementation be swapped in. GetPermisoValue finds a permission by property name through
 * reflection, so callers can check permissions named at runtime, either one at a time or as a set
 * that must all be granted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using TempoMobile.Core.Attributes;
using TempoMobile.Core.Enumerations;
using TempoMobile.WebClient.PCL.Extensions;

namespace TempoMobile.Core; public static partial class TMSettings
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class PermisosSettings
    {
        /// <summary>
        /// Holds the lazily created store. It stays null until AppSettings is first read or
        /// assigned, and after that it is never reset to null.
        /// </summary>
        private static Lazy<ISettings> _appSettings;
        public static ISettings AppSettings
        {
            get
            {
                // With no store assigned yet, the first read wraps CrossSettings.Current in a
                // Lazy. A store assigned through the setter replaces the Lazy, so this fallback is
                // then skipped.
                if (_appSettings == null)
                {
                    // With PublicationOnly, threads that race on first access may each run the
                    // factory, but all of them see the single published result. If the factory
                    // throws, the exception is not cached, so the next access tries again.
                    _appSettings = new Lazy<ISettings>(
                        () => CrossSettings.Current
                        , System.Threading.LazyThreadSafetyMode.PublicationOnly
                    );
                }

                // Value runs the factory only on the first successful access. Later reads return
                // the same ISettings instance, which every permission property uses.
                return _appSettings.Value;
            }

            set
            {
                // Replaces the Lazy instead of the cached value. Because every property reads
                // AppSettings again on each access, the new store applies at once. Assigning null
                // stores a Lazy that yields null, so the getter no longer falls back to
                // CrossSettings.Current.
                _appSettings = new Lazy<ISettings>(
                    () => value
                    , System.Threading.LazyThreadSafetyMode.PublicationOnly
                );
            }
        }

        /// <summary>
        /// These static readonly keys are computed in textual order when the type is initialized.
        /// If any lookup throws, type initialization fails, and every later access to any member of
        /// this class throws TypeInitializationException. Each key is the string the store holds;
        /// it is not the property name.
        /// </summary>
        private static readonly string NO_REQUERIDO_KEY = ePermisos.PermisoNoRequerido.GetAttribute<KeySettingsAttribute>().Key;        
        private static readonly string EDITAR_PERFIL_PERSONAL_KEY = ePermisos.EditarPerfilPersonal.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string MARCAJE_SISTEMA_KEY = ePermisos.MarcajeSistema.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string MARCAJE_MANUAL_KEY = ePermisos.MarcajeManual.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string MARCAJE_TEMPO_MOBILE_SISTEMA_KEY = ePermisos.MarcajeTempoMobileSistema.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string MARCAJE_TAREA_OBLIGADA_KEY = ePermisos.MarcajeTareaObligada.GetAttribute<KeySettingsAttribute>().Key;                
        private static readonly string ADJUNTAR_DOCUMENTOS_AL_MARCAJE_KEY = ePermisos.AdjuntarDocumentosAlMarcaje.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string CONFIGURACION_KEY = ePermisos.Configuracion.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string BLOC_KEY = ePermisos.Bloc.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string VER_PRESENTES_AUSENTES_KEY = ePermisos.VerPresenteAusente.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string EQUIPO_KEY = ePermisos.Equipo.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string PERSONAS_PRESENTES_KEY = ePermisos.PersonasPresentes.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string AGENDA_KEY = ePermisos.Agenda.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string SOLICITAR_ANOTACION_INCIDENCIA_KEY = ePermisos.SolicitarAnotacionIncidencia.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string SOLICITAR_ANOTACION_INCIDENCIA_OBLIGAR_FECHA_FIN_KEY = ePermisos.SolicitarAnotacionIncidencia_ObligarFechaFin.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string SOLICITAR_ANOTACION_INCIDENCIA_ADJUNTAR_DOCUMENTO_KEY = ePermisos.SolicitarAnotacionIncidencia_AdjuntarDocumento.GetAttribute<KeySettingsAttribute>().Key;

        private static readonly string SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS_KEY = ePermisos.SolicitarAnotacionIncidenciaPorHoras.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS_OBLIGAR_FECHA_FIN_KEY = ePermisos.SolicitarAnotacionIncidenciaPorHoras_ObligarFechaFin.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS_ADJUNTAR_DOCUMENTO_KEY = ePermisos.SolicitarAnotacionIncidenciaPorHoras_AdjuntarDocumento.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string CONSULTA_VALIDACIONES_KEY = ePermisos.ConsultaValidaciones.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string CONSULTA_VALIDACIONES_VER_HISTORIAL_KEY = ePermisos.ConsultaValidaciones_VerHistorial.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string CONSULTA_VALIDACIONES_BORRAR_ANOTACIONES_KEY = ePermisos.ConsultaValidaciones_BorrarAnotaciones.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string CONSULTA_VALIDACIONES_ADJUNTAR_DOCUMENTO_KEY = ePermisos.ConsultaValidaciones_AdjuntarDocumento.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string SOLICITAR_ANOTACION_CONTADOR_ADJUNTAR_DOCUMENTO_KEY = ePermisos.SolicitarAnotacionContador_AdjuntarDocumento.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string SOLICITAR_ANOTACION_PLANIFICACION_HORARIA_ADJUNTAR_DOCUMENTO_KEY = ePermisos.SolicitarAnotacionPlanificacionHoraria_AdjuntarDocumento.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string CONSULTA_VARIABLES_KEY = ePermisos.ConsultaVariables.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string REGISTRO_JORNADA_KEY = ePermisos.RegistroDeJornada.GetAttribute<KeySettingsAttribute>().Key;

        private static readonly string CONSULTA_MOVIMIENTOS_MODIFICAR_KEY = ePermisos.ConsultaMovimientos_Modificar.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string CONSULTA_MOVIMIENTOS_ADJUNTAR_DOCUMENTOS_KEY = ePermisos.ConsultaMovimientos_AdjuntarDocumentos.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string CONSULTA_MOVIMIENTOS_OBLIGAR_CAMBIAR_INCIDENCIA_ADJUNTAR_DOCUMENTOS_KEY = ePermisos.ConsultaMovimientos_ObligarCambiarIncidenciaAlAdjuntarDocumento.GetAttribute<KeySettingsAttribute>().Key;

        private static readonly string VALIDAR_KEY = ePermisos.Validar.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string VALIDAR_CONTADOR_KEY = ePermisos.ValidarContador.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string VALIDAR_MOVIMIENTO_KEY = ePermisos.ValidarMovimiento.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string VALIDAR_INCIDENCIA_KEY = ePermisos.ValidarAnotacionIncidencia.GetAttribute<KeySettingsAttribute>().Key;        
        
        private static readonly string VALIDAR_PLANIFICACION_HORARIA_KEY = ePermisos.ValidarPlanificacionHoraria.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string VALIDAR_INCIDENCIA_POR_HORAS_KEY = ePermisos.ValidarAnotacionIncidenciaPorHoras.GetAttribute<KeySettingsAttribute>().Key;

        private static readonly string MARCAJE_GEOLOCALIZACION_KEY = ePermisos.MarcajeGeolocalizacion.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string DESCONFIRMAR_TODOS_KEY = ePermisos.DesconfirmarTodos.GetAttribute<KeySettingsAttribute>().Key;

        /// <summary>
        /// A permission that is always granted. A check against this name, for example
        /// GetPermisoValue("NO_REQUERIDO"), always returns true, whatever the store holds.
        /// </summary>
        public static bool NO_REQUERIDO
        {
            // Returns the constant without touching the store.
            get => true;
            // Ignores the assigned value and always writes true under its key, so the stored flag
            // can never become false through this property.
            set => AppSettings.AddOrUpdateValue(NO_REQUERIDO_KEY, true);
        }
        public static bool EDITAR_PERFIL_PERSONAL
        {
            // From here on, each getter uses false as the default, so a permission whose key was
            // never written counts as denied. Nothing is cached: each read goes to the store, so a
            // value written by the setter or by AddOrUpdateSettings is seen at once.
            get => AppSettings.GetValueOrDefault(EDITAR_PERFIL_PERSONAL_KEY, false);
            set => AppSettings.AddOrUpdateValue(EDITAR_PERFIL_PERSONAL_KEY, value);
        }

        public static bool MARCAJE_SISTEMA
        {
            get => AppSettings.GetValueOrDefault(MARCAJE_SISTEMA_KEY, false);
            set => AppSettings.AddOrUpdateValue(MARCAJE_SISTEMA_KEY, value);
        }

        public static bool MARCAJE_TEMPO_MOBILE_SISTEMA
        {
            get => AppSettings.GetValueOrDefault(MARCAJE_TEMPO_MOBILE_SISTEMA_KEY, false);
            set => AppSettings.AddOrUpdateValue(MARCAJE_TEMPO_MOBILE_SISTEMA_KEY, value);
        }

        public static bool MARCAJE_MANUAL
        {
            get => AppSettings.GetValueOrDefault(MARCAJE_MANUAL_KEY, false);
            set => AppSettings.AddOrUpdateValue(MARCAJE_MANUAL_KEY, value);
        }

        public static bool MARCAJE_TAREA_OBLIGADA
        {
            get => AppSettings.GetValueOrDefault(MARCAJE_TAREA_OBLIGADA_KEY, false);
            set => AppSettings.AddOrUpdateValue(MARCAJE_TAREA_OBLIGADA_KEY, value);
        }

        public static bool ADJUNTAR_DOCUMENTOS_AL_MARCAJE
        {
            get => AppSettings.GetValueOrDefault(ADJUNTAR_DOCUMENTOS_AL_MARCAJE_KEY, false);
            set => AppSettings.AddOrUpdateValue(ADJUNTAR_DOCUMENTOS_AL_MARCAJE_KEY, value);
        }
        public static bool CONFIGURACION
        {
            get => AppSettings.GetValueOrDefault(CONFIGURACION_KEY, false);
            set => AppSettings.AddOrUpdateValue(CONFIGURACION_KEY, value);
        }
        public static bool BLOC
        {
            get => AppSettings.GetValueOrDefault(BLOC_KEY, false);
            set => AppSettings.AddOrUpdateValue(BLOC_KEY, value);
        }
        /// <summary>
        /// The property name differs from its key field's name. GetPermisoValue matches property
        /// names, so runtime checks must pass "BLOC_VER_PRESENTES_AUSENTES", not a name taken from
        /// the key field.
        /// </summary>
        public static bool BLOC_VER_PRESENTES_AUSENTES
        {
            get => AppSettings.GetValueOrDefault(VER_PRESENTES_AUSENTES_KEY, false);
            set => AppSettings.AddOrUpdateValue(VER_PRESENTES_AUSENTES_KEY, value);
        }        
        public static bool EQUIPO
        {
            get => AppSettings.GetValueOrDefault(EQUIPO_KEY, false);
            set => AppSettings.AddOrUpdateValue(EQUIPO_KEY, value);
        }
        public static bool PERSONAS_PRESENTES
        {
            get => AppSettings.GetValueOrDefault(PERSONAS_PRESENTES_KEY, false);
            set => AppSettings.AddOrUpdateValue(PERSONAS_PRESENTES_KEY, value);
        }
        public static bool AGENDA
        {
            get => AppSettings.GetValueOrDefault(AGENDA_KEY, false);
            set => AppSettings.AddOrUpdateValue(AGENDA_KEY, value);
        }
        public static bool SOLICITAR_ANOTACION_INCIDENCIA
        {
            get => AppSettings.GetValueOrDefault(SOLICITAR_ANOTACION_INCIDENCIA_KEY, false);
            set => AppSettings.AddOrUpdateValue(SOLICITAR_ANOTACION_INCIDENCIA_KEY, value);
        }
        public static bool SOLICITAR_ANOTACION_INCIDENCIA_OBLIGAR_FECHA_FIN
        {
            get => AppSettings.GetValueOrDefault(SOLICITAR_ANOTACION_INCIDENCIA_OBLIGAR_FECHA_FIN_KEY, false);
            set => AppSettings.AddOrUpdateValue(SOLICITAR_ANOTACION_INCIDENCIA_OBLIGAR_FECHA_FIN_KEY, value);
        }
        public static bool SOLICITAR_ANOTACION_INCIDENCIA_ADJUNTAR_DOCUMENTO
        {
            get => AppSettings.GetValueOrDefault(SOLICITAR_ANOTACION_INCIDENCIA_ADJUNTAR_DOCUMENTO_KEY, false);
            set => AppSettings.AddOrUpdateValue(SOLICITAR_ANOTACION_INCIDENCIA_ADJUNTAR_DOCUMENTO_KEY, value);
        }
        public static bool SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS
        {
            get => AppSettings.GetValueOrDefault(SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS_KEY, false);
            set => AppSettings.AddOrUpdateValue(SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS_KEY, value);
        }

        public static bool SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS_OBLIGAR_FECHA_FIN
        {
            get => AppSettings.GetValueOrDefault(SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS_OBLIGAR_FECHA_FIN_KEY, false);
            set => AppSettings.AddOrUpdateValue(SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS_OBLIGAR_FECHA_FIN_KEY, value);
        }
        public static bool SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS_ADJUNTAR_DOCUMENTO
        {
            get => AppSettings.GetValueOrDefault(SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS_ADJUNTAR_DOCUMENTO_KEY, false);
            set => AppSettings.AddOrUpdateValue(SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS_ADJUNTAR_DOCUMENTO_KEY, value);
        }
        public static bool CONSULTA_VALIDACIONES
        {
            get => AppSettings.GetValueOrDefault(CONSULTA_VALIDACIONES_KEY, false);
            set => AppSettings.AddOrUpdateValue(CONSULTA_VALIDACIONES_KEY, value);
        }
        public static bool CONSULTA_VALIDACIONES_ADJUNTAR_DOCUMENTO
        {
            get => AppSettings.GetValueOrDefault(CONSULTA_VALIDACIONES_ADJUNTAR_DOCUMENTO_KEY, false);
            set => AppSettings.AddOrUpdateValue(CONSULTA_VALIDACIONES_ADJUNTAR_DOCUMENTO_KEY, value);
        }

        public static bool CONSULTA_VALIDACIONES_VER_HISTORIAL
        {
            get => AppSettings.GetValueOrDefault(CONSULTA_VALIDACIONES_VER_HISTORIAL_KEY, false);
            set => AppSettings.AddOrUpdateValue(CONSULTA_VALIDACIONES_VER_HISTORIAL_KEY, value);
        }
        public static bool CONSULTA_VALIDACIONES_BORRAR_ANOTACIONES
        {
            get => AppSettings.GetValueOrDefault(CONSULTA_VALIDACIONES_BORRAR_ANOTACIONES_KEY, false);
            set => AppSettings.AddOrUpdateValue(CONSULTA_VALIDACIONES_BORRAR_ANOTACIONES_KEY, value);
        }
        public static bool SOLICITAR_ANOTACION_CONTADOR_ADJUNTAR_DOCUMENTO
        {
            get => AppSettings.GetValueOrDefault(SOLICITAR_ANOTACION_CONTADOR_ADJUNTAR_DOCUMENTO_KEY, false);
            set => AppSettings.AddOrUpdateValue(SOLICITAR_ANOTACION_CONTADOR_ADJUNTAR_DOCUMENTO_KEY, value);
        }
        public static bool SOLICITAR_ANOTACION_PLANIFICACION_HORARIA_ADJUNTAR_DOCUMENTO
        {
            get => AppSettings.GetValueOrDefault(SOLICITAR_ANOTACION_PLANIFICACION_HORARIA_ADJUNTAR_DOCUMENTO_KEY, false);
            set => AppSettings.AddOrUpdateValue(SOLICITAR_ANOTACION_PLANIFICACION_HORARIA_ADJUNTAR_DOCUMENTO_KEY, value);
        }
        public static bool CONSULTA_VARIABLES
        {
            get => AppSettings.GetValueOrDefault(CONSULTA_VARIABLES_KEY, false);
            set => AppSettings.AddOrUpdateValue(CONSULTA_VARIABLES_KEY, value);
        }
        public static bool REGISTRO_JORNADA
        {
            get => AppSettings.GetValueOrDefault(REGISTRO_JORNADA_KEY, false);
            set => AppSettings.AddOrUpdateValue(REGISTRO_JORNADA_KEY, value);
        }

        public static bool CONSULTA_MOVIMIENTOS_MODIFICAR
        {
            get => AppSettings.GetValueOrDefault(CONSULTA_MOVIMIENTOS_MODIFICAR_KEY, false);
            set => AppSettings.AddOrUpdateValue(CONSULTA_MOVIMIENTOS_MODIFICAR_KEY, value);
        }

        public static bool CONSULTA_MOVIMIENTOS_ADJUNTAR_DOCUMENTOS
        {
            get => AppSettings.GetValueOrDefault(CONSULTA_MOVIMIENTOS_ADJUNTAR_DOCUMENTOS_KEY, false);
            set => AppSettings.AddOrUpdateValue(CONSULTA_MOVIMIENTOS_ADJUNTAR_DOCUMENTOS_KEY, value);
        }

        public static bool CONSULTA_MOVIMIENTOS_OBLIGAR_CAMBIAR_INCIDENCIA_ADJUNTAR_DOCUMENTOS
        {
            get => AppSettings.GetValueOrDefault(CONSULTA_MOVIMIENTOS_OBLIGAR_CAMBIAR_INCIDENCIA_ADJUNTAR_DOCUMENTOS_KEY, false);
            set => AppSettings.AddOrUpdateValue(CONSULTA_MOVIMIENTOS_OBLIGAR_CAMBIAR_INCIDENCIA_ADJUNTAR_DOCUMENTOS_KEY, value);
        }



        public static bool VALIDAR
        {
            get => AppSettings.GetValueOrDefault(VALIDAR_KEY, false);
            set => AppSettings.AddOrUpdateValue(VALIDAR_KEY, value);
        }
        public static bool VALIDAR_CONTADOR
        {
            get => AppSettings.GetValueOrDefault(VALIDAR_CONTADOR_KEY, false);
            set => AppSettings.AddOrUpdateValue(VALIDAR_CONTADOR_KEY, value);
        }
        public static bool VALIDAR_MOVIMIENTO
        {
            get => AppSettings.GetValueOrDefault(VALIDAR_MOVIMIENTO_KEY, false);
            set => AppSettings.AddOrUpdateValue(VALIDAR_MOVIMIENTO_KEY, value);
        }
        public static bool VALIDAR_INCIDENCIA
        {
            get => AppSettings.GetValueOrDefault(VALIDAR_INCIDENCIA_KEY, false);
            set => AppSettings.AddOrUpdateValue(VALIDAR_INCIDENCIA_KEY, value);
        }
        public static bool VALIDAR_PLANIFICACION_HORARIA
        {
            get => AppSettings.GetValueOrDefault(VALIDAR_PLANIFICACION_HORARIA_KEY, false);
            set => AppSettings.AddOrUpdateValue(VALIDAR_PLANIFICACION_HORARIA_KEY, value);
        }
        public static bool VALIDAR_INCIDENCIA_POR_HORAS
        {
            get => AppSettings.GetValueOrDefault(VALIDAR_INCIDENCIA_POR_HORAS_KEY, false);
            set => AppSettings.AddOrUpdateValue(VALIDAR_INCIDENCIA_POR_HORAS_KEY, value);
        }

        /// <summary>
        /// Unlike every other stored permission, this getter defaults to true, so a device that
        /// never received the key allows it. The attribute marks that exception on the property
        /// itself.
        /// </summary>
        [PermisoDefaultValueTrue]
        public static bool MARCAJE_GEOLOCALIZACION
        {
            // The stored value still wins once written. Writing false denies the permission even
            // though the default grants it.
            get => AppSettings.GetValueOrDefault(MARCAJE_GEOLOCALIZACION_KEY, true);
            set => AppSettings.AddOrUpdateValue(MARCAJE_GEOLOCALIZACION_KEY, value);
        }

        /// <summary>
        /// Another case where the property name and its key field name differ. Runtime lookups must
        /// use "PERSONAL_PRESENTE_DESCONFIRMAR_TODOS".
        /// </summary>
        public static bool PERSONAL_PRESENTE_DESCONFIRMAR_TODOS
        {
            get => AppSettings.GetValueOrDefault(DESCONFIRMAR_TODOS_KEY, false);
            set => AppSettings.AddOrUpdateValue(DESCONFIRMAR_TODOS_KEY, value);
        }

        /// <summary>
        /// Writes straight to the store under a raw storage key, skipping the typed properties. The
        /// key must therefore be the string from KeySettingsAttribute, such as one of the *_KEY
        /// values, not a property name. A property name would create an entry that no getter reads.
        /// </summary>
        public static void AddOrUpdateSettings(string key, bool value)
        {
            // An empty string is rejected in the same way as null, and both throw
            // ArgumentNullException.
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException(nameof(key));

            AppSettings.AddOrUpdateValue(key, value);
        }

        /// <summary>
        /// Resolves a permission by the name of its property and not by its storage key. The value
        /// then comes from that property's getter, so defaults and special cases apply as usual.
        /// For example, "AGENDA" finds the AGENDA property, whose getter reads AGENDA_KEY and
        /// returns false if the key is unset. "MARCAJE_GEOLOCALIZACION" returns true if unset.
        /// </summary>
        public static bool GetPermisoValue(string key)
        {
            // Empty names throw ArgumentNullException here, in the same way as in
            // AddOrUpdateSettings.
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException(nameof(key));

            // The match is exact and case-sensitive, and the search covers every runtime property
            // of this class. A name such as "agenda" finds nothing. The lambda parameter shadows
            // the outer variable name, but each refers to a different thing.
            var prop = typeof(PermisosSettings).GetRuntimeProperties().FirstOrDefault(prop => prop.Name.Equals(key));
            // An unknown name leaves this false, so a misspelled permission is treated as denied
            // instead of throwing.
            bool result = false;
            if (prop != null)
                result = (bool)prop.GetValue(typeof(PermisosSettings));
            return result;
        }

        /// <summary>
        /// Grants only if every named permission is granted. An empty sequence returns true,
        /// because result starts as true and nothing changes it. A null sequence throws when
        /// foreach starts.
        /// </summary>
        public static bool GetPermisoValue(IEnumerable<string> keys)
        {
            bool result = true;
            // Because && short-circuits, once one permission is false the remaining names are not
            // looked up. For ["AGENDA", "EQUIPO"] with AGENDA false, the result is false and
            // EQUIPO is never read. An empty name after that point does not throw.
            foreach (string key in keys)
                result = result && GetPermisoValue(key);
            return result;
        }

    }
}
