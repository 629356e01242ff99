/*
 * Lists validation states; the enum's default value, 0, is Pendiente, not Nulo.
 */
namespace TempoMobile.WebClient.PCL.Models
{
    public enum eEstadoValidacion
    {
        Nulo = -1,
        Pendiente = 0,
        Aprobado = 1,
        Denegado = 2
    }
}
