/*
 * Accumulated-value kinds with explicit values 0 and 1; the enum is named eTipoAcumulado.
 */
namespace TempoMobile.WebClient.PCL.Enumerations
{
	public enum eTipoAcumulado
	{
		Saldo = 0,
		Bolsa = 1,
	}
}
