/*
 * Generic repository for user-linked models, adding listing and deletion by an int user id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FenveRix.Repositories;
using TempoMobile.Core.Models;

namespace TempoMobile.Core.Repositories.Interfaces
{
    /// <summary>
    /// TEntity must be a reference type that implements IUsuarioBaseModel and has a public
    /// parameterless constructor.
    /// </summary>
    public interface IUsuarioBaseRepository<TEntity> : IRepository<TEntity>
        where TEntity : class, IUsuarioBaseModel, new()
    {
        IEnumerable<TEntity> GetAllByUser(int userId);

        Task<List<TEntity>> GetAllByUserAsync(int userId);

        Task DeleteByUserAsync(int userId);
    }
}
