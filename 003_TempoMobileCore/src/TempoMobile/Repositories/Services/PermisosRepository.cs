/*
 * Permiso repository; every operation comes from UsuarioBaseRepository, and this class adds none.
 */
using TempoMobile.Core.Models;
using TempoMobile.Core.Repositories.Base;
using TempoMobile.Core.Repositories.Interfaces;

namespace TempoMobile.Repositories.Services
{
    public class PermisosRepository : UsuarioBaseRepository<Permiso>, IPermisosRepository
    {}
}
