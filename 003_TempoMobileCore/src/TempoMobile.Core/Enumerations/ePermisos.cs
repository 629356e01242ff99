/*
 * Maps permission numbers to string keys. Every member has an explicit value and a KeySettings
 * key, so moving a member does not change its number. Related permissions share a name prefix,
 * such as SolicitarAnotacionIncidencia (202) with its _ObligarFechaFin (550) and
 * _AdjuntarDocumento (702) variants. The final group adds alias names equal to existing members,
 * each repeating its original's key, so an alias and its original are one value with one key.
 */
using TempoMobile.Core.Attributes;

namespace TempoMobile.Core.Enumerations
{
    public enum ePermisos
    {
        /// <summary>
        /// At -1 this value cannot clash with any other member, since all the others are positive.
        /// eMenuTM marks PerfilPersonal, Logout, Empty and Link with it.
        /// </summary>
        [KeySettings("NO_REQUERIDO")]
        PermisoNoRequerido = -1, 

      	[KeySettings("EDITAR_PERFIL_PERSONAL")]
        EditarPerfilPersonal=8,

		 /// <summary>
		 /// MarcajeSistema (201) and MarcajeManual (206) are the permissions on eMenuTM's Marcajes
		 /// and MarcajesManual entries.
		 /// </summary>
		 [KeySettings("MARCAJE_SISTEMA")]
        MarcajeSistema=201,

		 [KeySettings("MARCAJE_MANUAL")]
        MarcajeManual=206,

		 [KeySettings("MARCAJE_TAREA_OBLIGADA")]
        MarcajeTareaObligada=227,


		 [KeySettings("ADJUNTAR_DOCUMENTOS_AL_MARCAJE")]
        AdjuntarDocumentosAlMarcaje=701,

		 [KeySettings("CONFIGURACION")]
        Configuracion=6001,

		 [KeySettings("PERSONAS_PRESENTES")]
        PersonasPresentes=6002,


		 [KeySettings("EQUIPO")]
        Equipo=8000,

		 /// <summary>
		 /// Bloc (8100) and VerPresenteAusente (8101) are the permissions on eMenuTM's BlocPage and
		 /// BlocTabbedPage entries.
		 /// </summary>
		 [KeySettings("BLOC")]
        Bloc=8100,

		 [KeySettings("BLOC_VER_PRESENTES_AUSENTES")]
        VerPresenteAusente=8101,


		 [KeySettings("AGENDA")]
        Agenda=6003,


		 /// <summary>
		 /// SolicitarAnotacionIncidencia and SolicitarAnotacionIncidenciaPorHoras form the pair
		 /// that eMenuTM.SolicitudAnotaciones stores with Or.
		 /// </summary>
		 [KeySettings("SOLICITAR_ANOTACION_INCIDENCIA")]
        SolicitarAnotacionIncidencia=202,

		 [KeySettings("SOLICITAR_ANOTACION_INCIDENCIA_OBLIGAR_FECHA_FIN")]
        SolicitarAnotacionIncidencia_ObligarFechaFin=550,

		 [KeySettings("SOLICITAR_ANOTACION_INCIDENCIA_ADJUNTAR_DOCUMENTO")]
        SolicitarAnotacionIncidencia_AdjuntarDocumento=702,


		 [KeySettings("SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS")]
        SolicitarAnotacionIncidenciaPorHoras=7000,

		 [KeySettings("SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS_OBLIGAR_FECHA_FIN")]
        SolicitarAnotacionIncidenciaPorHoras_ObligarFechaFin=7001,

		 [KeySettings("SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS_ADJUNTAR_DOCUMENTO")]
        SolicitarAnotacionIncidenciaPorHoras_AdjuntarDocumento=7003,


		 [KeySettings("CONSULTA_VALIDACIONES")]
        ConsultaValidaciones=204,

		 [KeySettings("CONSULTA_VALIDACIONES_BORRAR_ANOTACIONES")]
        ConsultaValidaciones_BorrarAnotaciones=221,

		 [KeySettings("CONSULTA_VALIDACIONES_ADJUNTAR_DOCUMENTO")]
        ConsultaValidaciones_AdjuntarDocumento=222,

		 [KeySettings("CONSULTA_VALIDACIONES_VER_HISTORIAL")]
        ConsultaValidaciones_VerHistorial=223,


        [KeySettings("SOLICITAR_ANOTACION_PLANIFICACION_HORARIA_ADJUNTAR_DOCUMENTO")]
        SolicitarAnotacionPlanificacionHoraria_AdjuntarDocumento = 703,

        [KeySettings("SOLICITAR_ANOTACION_CONTADOR_ADJUNTAR_DOCUMENTO")]
        SolicitarAnotacionContador_AdjuntarDocumento = 704,

		 [KeySettings("CONSULTA_VARIABLES")]
        ConsultaVariables=203,

		 [KeySettings("MARCAJE_TEMPO_MOBILE_SISTEMA")]
        MarcajeTempoMobileSistema=228,

		 /// <summary>
		 /// RegistroDeJornada (519) is the permission on eMenuTM.MarcajesViewHistorialMenu. The
		 /// aliases MarcajesViewHistorialMenu and MarcajeSoloHistorial below are equal to it.
		 /// </summary>
		 [KeySettings("REGISTRO_JORNADA")]
        RegistroDeJornada=519,

		 [KeySettings("CONSULTA_MOVIMIENTOS_MODIFICAR")]
        ConsultaMovimientos_Modificar=520,

		 [KeySettings("CONSULTA_MOVIMIENTOS_ADJUNTAR_DOCUMENTOS")]
        ConsultaMovimientos_AdjuntarDocumentos=771,

		 [KeySettings("CONSULTA_MOVIMIENTOS_OBLIGAR_CAMBIAR_INCIDENCIA_ADJUNTAR_DOCUMENTOS")]
        ConsultaMovimientos_ObligarCambiarIncidenciaAlAdjuntarDocumento=951,


		 /// <summary>
		 /// Validar keeps 205 while the other validation members take 214 to 216, 220 and 7300, so
		 /// related names do not imply adjacent numbers.
		 /// </summary>
		 [KeySettings("VALIDAR")]
        Validar=205,

		 [KeySettings("VALIDAR_CONTADOR")]
        ValidarContador=216,

		 [KeySettings("VALIDAR_MOVIMIENTO")]
        ValidarMovimiento=214,

		 [KeySettings("VALIDAR_INCIDENCIA")]
        ValidarAnotacionIncidencia=215,

		 [KeySettings("VALIDAR_PLANIFICACION_HORARIA")]
        ValidarPlanificacionHoraria=220,

		 [KeySettings("VALIDAR_INCIDENCIA_POR_HORAS")]
        ValidarAnotacionIncidenciaPorHoras=7300,

		 [KeySettings("MARCAJE_GEOLOCALIZACION")]
        MarcajeGeolocalizacion=229,

		 [KeySettings("DESCONFIRMAR_TODOS")]
        DesconfirmarTodos=6010,

        // Nombres del menú (MenuStrategy): mismos ids que los permisos que envía el servidor
        [KeySettings("NO_REQUERIDO")]
        None = PermisoNoRequerido,
        /// <summary>
        /// MarcajesView and MarcajeView both equal 201, so (ePermisos)201 converted to text may
        /// give either of them or MarcajeSistema, and comparing any two of them is always true.
        /// </summary>
        [KeySettings("MARCAJE_SISTEMA")]
        MarcajesView = MarcajeSistema,
        [KeySettings("MARCAJE_SISTEMA")]
        MarcajeView = MarcajeSistema,
        [KeySettings("REGISTRO_JORNADA")]
        MarcajesViewHistorialMenu = RegistroDeJornada,
        [KeySettings("REGISTRO_JORNADA")]
        MarcajeSoloHistorial = RegistroDeJornada,
        [KeySettings("AGENDA")]
        AgendaTM = Agenda,
        [KeySettings("SOLICITAR_ANOTACION_INCIDENCIA")]
        ConsultaSolicitudesTM = SolicitarAnotacionIncidencia,
        [KeySettings("SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS")]
        RegistroSolicitudesTM = SolicitarAnotacionIncidenciaPorHoras,
        [KeySettings("CONSULTA_VALIDACIONES")]
        ConsultaValidacionesTM = ConsultaValidaciones,
        [KeySettings("CONSULTA_VARIABLES")]
        ConsultaVariablesTM = ConsultaVariables,
        [KeySettings("VALIDAR")]
        ValidacionTM = Validar,
        [KeySettings("EQUIPO")]
        ComponentesTM = Equipo,
        /// <summary>
        /// BlockFull and BlockTable alias VerPresenteAusente (8101) and Bloc (8100), and their keys
        /// match those originals.
        /// </summary>
        [KeySettings("BLOC_VER_PRESENTES_AUSENTES")]
        BlockFull = VerPresenteAusente,
        [KeySettings("BLOC")]
        BlockTable = Bloc,
        [KeySettings("PERSONAS_PRESENTES")]
        PersonasPresentesTM = PersonasPresentes,
        /// <summary>
        /// A member added after this one without a value would get 6002, the value of
        /// PersonasPresentes.
        /// </summary>
        [KeySettings("CONFIGURACION")]
        ConfiguracionMovilTM = Configuracion,
    }
}
