/*
 * Generic repository, constructed on its base with "TempoMobileDB", for entities that carry a
 * UsuarioId; it adds per-user queries and deletion on top of the base repository.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenveRix.Repositories;
using TempoMobile.Core.Models;
using TempoMobile.Core.Repositories.Interfaces;

namespace TempoMobile.Core.Repositories.Base
{
    public class UsuarioBaseRepository<TEntity> : BaseRepository<TEntity>, IUsuarioBaseRepository<TEntity> where TEntity : class, IUsuarioBaseModel, new()
    {
        public UsuarioBaseRepository() : base("TempoMobileDB")
        {
        }

        public IEnumerable<TEntity> GetAllByUser(int userId)
        {
            // Only the synchronous query takes the base class's locker; the async methods do not.
            lock (locker)
            {
                return Select(entity => entity.UsuarioId.Equals(userId));
            }
        }

        public async Task<List<TEntity>> GetAllByUserAsync(int userId)
        {
            return await SelectAsync(entity => entity.UsuarioId.Equals(userId));
        }

        /// <summary>
        /// Elimina todos los registros que coincida con el id del usuario pasado por parámetro
        /// </summary>
        /// <param name="userId">id del usuario</param>
        public async Task DeleteByUserAsync(int userId)
        {
            // Rows are deleted one at a time in sequence. No matches means nothing is deleted, and
            // a failure stops the loop with earlier rows already removed.
            var result = await SelectAsync(u => u.UsuarioId.Equals(userId));
            foreach (var item in result)
            {
                await DeleteAsync(item);
            }
        }
    }
}
