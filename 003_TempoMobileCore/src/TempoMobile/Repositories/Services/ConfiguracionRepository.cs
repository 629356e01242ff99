/*
 * Configuracion repository on the main database, TMConstants.DATABASE_NAME; all data access comes
 * from BaseRepository.
 */
using FenveRix.Repositories;
using TempoMobile.Core;
using TempoMobile.Core.Models;
using TempoMobile.Core.Repositories.Interfaces;

namespace TempoMobile.Repositories.Services
{
    public class ConfiguracionRepository : BaseRepository<Configuracion>, IConfiguracionRepository
    {
        public ConfiguracionRepository()
            :base(TMConstants.DATABASE_NAME)
        {
        }
    }
}
