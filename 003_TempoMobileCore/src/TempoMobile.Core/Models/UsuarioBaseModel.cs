/*
 * Base for per-user rows: an auto-increment internal key plus the owning UsuarioId, inherited by
 * Incidencia, Tarea and Permiso.
 */
using FenveRix.Entities;
using SQLite;

namespace TempoMobile.Core.Models
{
    public interface IUsuarioBaseModel : IEntity
    {
        [PrimaryKey, AutoIncrement]
        int IdInterno { get; set; }

        int UsuarioId { get; set; }
    }

	public class UsuarioBaseModel : Entity, IUsuarioBaseModel
    {
        [PrimaryKey, AutoIncrement]
        public int IdInterno { get; set; }
        public int UsuarioId { get; set; }
    }
}
