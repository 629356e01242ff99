/*
 * Joins first name and surnames as "first last" or "last, first"; an empty part drops out and the
 * other is returned alone, and two empty parts give an empty string.
 */
namespace TempoMobile.Helpers
{
    public static class PersonasHelper
    {
        public static string GetNombreCompleto(string nombre, string apellidos, eNombreCompletoOrden orden = eNombreCompletoOrden.NombreApellidos)
        {
            if (string.IsNullOrEmpty(nombre))
                return apellidos ?? string.Empty;
            if (string.IsNullOrEmpty(apellidos))
                return nombre;

            return orden == eNombreCompletoOrden.NombreApellidos ? $"{nombre} {apellidos}" : $"{apellidos}, {nombre}";
        }
    }
}
