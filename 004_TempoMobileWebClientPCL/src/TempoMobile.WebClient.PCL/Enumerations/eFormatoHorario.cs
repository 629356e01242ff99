/*
 * Time display formats by explicit numeric code from 0 to 8, so reordering the members does not
 * change the stored values.
 */
namespace TempoMobile.WebClient.PCL.Enumerations
{
	public enum eFormatoHorario
	{
		HorasMinuto = 0,
		HorasDecimal = 1,
		Minutos = 2,
		Jornada = 3,
		NumeroDecimal = 4,
		Eventos = 5,
		HorasMinutos2Dig_FormatoDecimal_hhdmm_HoraCompleta = 6,
		DecimalHorasMinutos_hhmm_HoraCompleta = 7,
		HorasMinutos2Dig_FormatoDecimalConMilesimas_hhdmmm_HoraCompleta = 8,

	}
}
