/*
 * SentidoDePaso repository on the main database named by TMConstants.DATABASE_NAME, with all
 * behaviour inherited from BaseRepository.
 */
using FenveRix.Repositories;
using TempoMobile.Core;
using TempoMobile.Core.Models;
using TempoMobile.Core.Repositories.Interfaces;

namespace TempoMobile.Repositories.Services
{
    public class SentidosDePasoRepository : BaseRepository<SentidoDePaso>, ISentidosDePasoRepository
    {
        public SentidosDePasoRepository()
            :base(TMConstants.DATABASE_NAME)
        { }
    }
}
