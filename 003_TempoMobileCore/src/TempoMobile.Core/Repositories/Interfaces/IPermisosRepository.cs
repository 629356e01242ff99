/*
 * Repository for Permiso through IUsuarioBaseRepository; it declares no members of its own.
 */
using TempoMobile.Core.Models;

namespace TempoMobile.Core.Repositories.Interfaces
{
    public interface IPermisosRepository : IUsuarioBaseRepository<Permiso>
    {
    }
}
