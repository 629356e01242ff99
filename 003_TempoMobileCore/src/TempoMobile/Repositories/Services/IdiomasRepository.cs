/*
 * Idioma repository on the main database, TMConstants.DATABASE_NAME; BaseRepository supplies every
 * operation.
 */
using FenveRix.Repositories;
using TempoMobile.Core;
using TempoMobile.Core.Models;
using TempoMobile.Core.Repositories.Interfaces;

namespace TempoMobile.Repositories.Services
{
    public class IdiomasRepository : BaseRepository<Idioma>, IIdiomasRepository
    {
        public IdiomasRepository()
            :base(TMConstants.DATABASE_NAME)
        {
        }
    }
}
