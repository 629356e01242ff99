/*
 * Repository for IncidenciaPorHoras through IUsuarioBaseRepository; it declares no members of its
 * own.
 */
using TempoMobile.Core.Models;

namespace TempoMobile.Core.Repositories.Interfaces
{
    public interface IIncidenciasPorHorasRepository : IUsuarioBaseRepository<IncidenciaPorHoras>
    {
    }
}
