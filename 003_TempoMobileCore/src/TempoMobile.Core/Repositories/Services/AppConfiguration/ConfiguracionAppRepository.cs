/*
 * Repository for ConfiguracionApp records, bound through its base class to the store named
 * "TempoMobileDB", with no members of its own.
 */
using FenveRix.Repositories;
using TempoMobile.Core.Models;
using TempoMobile.Core.Repositories.Interfaces;

namespace TempoMobile.Core.Repositories.Services.AppConfiguration
{
    public class ConfiguracionAppRepository : BaseRepository<ConfiguracionApp>, IConfiguracionAppRepository
    {
        public ConfiguracionAppRepository() : base("TempoMobileDB") { }
    }
}
