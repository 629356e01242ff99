/*
 * Source applications; the annotation converter compares Millenium (1) and eTempo (2) with the
 * JSON Aplicacion field.
 */
namespace TempoMobile.WebClient.PCL.Enumerations
{
	public enum eAplicacion
	{
		SoftMachine = 0,
		Millenium = 1,
		eTempo = 2,
		TempoMobile = 3
	}
}
