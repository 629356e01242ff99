/*
 * Annotation types by explicit numeric code; both annotation converters compare these values with
 * the JSON TipoAnotacion field to choose a concrete type.
 */
namespace TempoMobile.WebClient.PCL.Enumerations
{
	public enum eTipoAnotacion
	{
		Contrato = 0,
		Movimiento = 1,
		Calendario = 2,
		CalendarioFestivos = 3,
		GrupoCalendarios = 4,
		GrupoHorarios = 5,
		Horario = 6,
		Incidencia = 7,
		Excedencia = 8,
		Reduccion = 9,
		Contador = 10,
		IncidenciaPorHoras = 11,
		ValidacionHorasContadores = 12,
		Organigrama = 13,
        TareaProductividad = 14,
        Zona = 15
	}
}
