using FenveRix.Entities;

namespace TempoMobile.Core.Models
{
    public interface IUsuarioBaseModel : IEntity
    {
        int IdInterno { get; set; }
        int UsuarioId { get; set; }
    }
}
