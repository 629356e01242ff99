/*
 * Validation outcomes numbered from 1, so the default value 0 matches no member.
 */
namespace TempoMobile.WebClient.PCL.Enumerations
{
	public enum eTipoValidacion
	{
		Aprobacion = 1,
		Denegacion = 2,
		Eliminada = 3,
		Pendiente = 4,
	}
}
