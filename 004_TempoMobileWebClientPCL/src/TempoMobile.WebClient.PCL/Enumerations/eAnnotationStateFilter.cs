/*
 * Annotation state filter values, each tagged with a tab position read through reflection,
 * independent of the numeric value.
 */
using TempoMobile.WebClient.PCL.Attributes;

namespace TempoMobile.WebClient.PCL.Enumerations
{
	public enum eAnnotationStateFilter
	{
		[TabPositionAnnotationStateFilter(1)]
		Pendiente = 1,
		[TabPositionAnnotationStateFilter(2)]
		Aprobado = 2,
		[TabPositionAnnotationStateFilter(3)]
		Denegado = 3,
		[TabPositionAnnotationStateFilter(4)]
		Eliminado = 4,
		[TabPositionAnnotationStateFilter(0)]
		Todos = 5
	}
}
