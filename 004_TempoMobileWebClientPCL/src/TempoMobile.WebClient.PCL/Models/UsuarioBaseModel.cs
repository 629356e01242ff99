/*
 * Provides IdInterno and UsuarioId as the base of Incidencia, Permiso and Tarea.
 */
namespace TempoMobile.WebClient.PCL.Models
{
    public class UsuarioBaseModel : IUsuarioBaseModel
    {
        public int IdInterno { get; set; }
        public int UsuarioId { get; set; }
    }
}
