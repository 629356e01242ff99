/*
 * Three choices for eEstadoFiltroEquipo: Ausente, Presente and Ambos.
 */
namespace TempoMobile.Enumerations
{
    public enum eEstadoFiltroEquipo
    {
        Ausente,
        Presente,
        Ambos
    }
}
