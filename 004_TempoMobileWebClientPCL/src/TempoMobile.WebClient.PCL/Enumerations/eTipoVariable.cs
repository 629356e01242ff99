/*
 * Variable kinds with explicit values 0 and 1.
 */
namespace TempoMobile.WebClient.PCL.Enumerations
{
	public enum eTipoVariable
	{
		Contador = 0,
		Acumulado = 1,
	}
}
