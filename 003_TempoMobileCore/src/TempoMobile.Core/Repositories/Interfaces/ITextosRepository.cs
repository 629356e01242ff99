/*
 * Extends the generic Texto repository with lookups by text id, optionally narrowed to a culture,
 * in both blocking and Task forms. It also reads or deletes every record of one culture.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FenveRix.Repositories;
using TempoMobile.Core.Models;

namespace TempoMobile.Core.Repositories.Interfaces
{
    public interface ITextosRepository : IRepository<Texto>
    {
        Texto FindByTextId(string id);

        Texto FindByCulture(string id, string culture);

        Task<Texto> FindByTextIdAsync(string id);

        Task<Texto> FindByCultureAsync(string id, string culture);

        Task<IEnumerable<Texto>> GetByCultureAsync(string culture);

        Task DeleteRecordsByCultureAsync (string culture);
    }
}
