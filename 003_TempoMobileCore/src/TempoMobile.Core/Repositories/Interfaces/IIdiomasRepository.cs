/*
 * Repository contract for Idioma that adds no members to IRepository.
 */
using FenveRix.Repositories;
using TempoMobile.Core.Models;

namespace TempoMobile.Core.Repositories.Interfaces
{
    public interface IIdiomasRepository : IRepository<Idioma>
    {
    }
}
