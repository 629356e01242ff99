/*
 * Confirmation state used as a filter when listing people at a meeting point.
 */
namespace TempoMobile.WebClient.PCL.Enumerations
{
	public enum eEstadoConfirmacion
	{
		NoConfirmado = 0,
		Confirmado = 1,
	}
}
