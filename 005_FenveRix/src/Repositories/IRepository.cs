/*
 * Public contract of a per-entity store: sync lookup, insert and update, plus async lookup,
 * listing, inserting, bulk inserting and clearing the table.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FenveRix.Entities;

namespace FenveRix.Repositories
{
    public interface IRepository<T> where T : class, IEntity
    {
        T Find(object key);

        void Insert(T entity);

        void Update(T entity);

        Task<T> FindAsync(object key);

        Task<List<T>> GetAllAsync();

        Task InsertAsync(T entity);

        Task UpdateAsync(T entity);

        Task BulkInsertAsync(IEnumerable<T> entities);

        Task DeleteAllAsync();
    }
}
