/*
 * Two eNombreCompletoOrden values, ApellidosNombre and NombreApellidos; the first is the default.
 */
namespace TempoMobile.Helpers
{
    public enum eNombreCompletoOrden
    {
        ApellidosNombre,
        NombreApellidos
    }
}
