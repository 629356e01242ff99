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

	}
}
