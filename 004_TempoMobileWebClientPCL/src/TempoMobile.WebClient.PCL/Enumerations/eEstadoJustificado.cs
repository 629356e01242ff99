/*
 * Justification states numbered 0 to 3; default(eEstadoJustificado) is NoJustificable.
 */
namespace TempoMobile.WebClient.PCL.Enumerations
{
	public enum eEstadoJustificado
	{
		NoJustificable = 0,
		Pendiente = 1,
		Justificado = 2,
		Todos = 3,
	}
}
