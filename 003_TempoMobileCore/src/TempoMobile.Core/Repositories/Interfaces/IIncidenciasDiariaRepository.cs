/*
 * Repository for IncidenciaDiaria through IUsuarioBaseRepository; it declares no members of its
 * own.
 */
using TempoMobile.Core.Models;

namespace TempoMobile.Core.Repositories.Interfaces
{
    public interface IIncidenciasDiariaRepository : IUsuarioBaseRepository<IncidenciaDiaria>
    {
    }
}
