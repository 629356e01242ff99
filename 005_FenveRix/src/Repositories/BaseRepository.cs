/*
 * A generic table store on one SQLite file. The constructor builds a sqlite-net async connection
 * that stores DateTime values as ticks and takes its pooled locking connection, so sync and async
 * calls share one connection. Sync methods hold that connection's lock for the whole call, while
 * async methods go through the async connection. Public members implement IRepository, and
 * protected ones give subclasses typed queries. T's table has to exist in the file for any query
 * to work.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using FenveRix.Entities;
using SQLite;
using Xamarin.Essentials;

namespace FenveRix.Repositories
{
    /// <summary>
    /// Repositorio de una tabla SQLite (sqlite-net) guardada en la carpeta de datos de la app.
    /// </summary>
    public abstract class BaseRepository<T> : IRepository<T> where T : class, IEntity, new()
    {
        #region Fields

        protected readonly object locker = new object();
        protected readonly string databasePath;

        readonly SQLiteConnectionWithLock _connection;
        readonly SQLiteAsyncConnection _asyncConnection;

        #endregion

        #region Constructor

        protected BaseRepository(string databaseName)
        {
            // The file sits in the app's data folder; databaseName is only the file name, and the
            // same name gives the same file.
            databasePath = Path.Combine(FileSystem.AppDataDirectory, databaseName);
            // Una sola conexión por fichero (la del pool de sqlite-net) y su bloqueo, para las llamadas síncronas y asíncronas.
            _asyncConnection = new SQLiteAsyncConnection(databasePath, true);
            _connection = _asyncConnection.GetConnection();
        }

        #endregion

        #region Sync

        /// <summary>
        /// Looks up by primary key and returns null when no row has it.
        /// </summary>
        public T Find(object key)
        {
            using (_connection.Lock())
            {
                return _connection.Find<T>(key);
            }
        }

        public void Insert(T entity)
        {
            using (_connection.Lock())
            {
                _connection.Insert(entity);
            }
        }

        /// <summary>
        /// Matches the row by primary key; if T has none, sqlite-net throws.
        /// </summary>
        public void Update(T entity)
        {
            using (_connection.Lock())
            {
                _connection.Update(entity);
            }
        }

        protected List<T> GetAll()
        {
            using (_connection.Lock())
            {
                return _connection.Table<T>().ToList();
            }
        }

        /// <summary>
        /// sqlite-net translates the predicate to SQL, so it may only use members and operators
        /// that sqlite-net can translate.
        /// </summary>
        protected IEnumerable<T> Select(Expression<Func<T, bool>> predicate)
        {
            using (_connection.Lock())
            {
                // ToList runs the query while the lock is held; a deferred query returned instead
                // would run later, unlocked.
                return _connection.Table<T>().Where(predicate).ToList();
            }
        }

        protected T FirstOrDefault(Expression<Func<T, bool>> predicate)
        {
            using (_connection.Lock())
            {
                // Null when no row matches.
                return _connection.Table<T>().Where(predicate).FirstOrDefault();
            }
        }

        protected IEnumerable<T> OrderByDescending<TValue>(Expression<Func<T, TValue>> orderBy)
        {
            using (_connection.Lock())
            {
                return _connection.Table<T>().OrderByDescending(orderBy).ToList();
            }
        }

        /// <summary>
        /// sqlite-net inserts the whole batch in one transaction, so a failing row leaves none of
        /// them inserted.
        /// </summary>
        protected void BulkInsert(IEnumerable<T> entities)
        {
            using (_connection.Lock())
            {
                _connection.InsertAll(entities);
            }
        }

        #endregion

        #region Async

        public Task<T> FindAsync(object key)
        {
            return _asyncConnection.FindAsync<T>(key);
        }

        public Task<List<T>> GetAllAsync()
        {
            return _asyncConnection.Table<T>().ToListAsync();
        }

        public Task InsertAsync(T entity)
        {
            return _asyncConnection.InsertAsync(entity);
        }

        public Task UpdateAsync(T entity)
        {
            return _asyncConnection.UpdateAsync(entity);
        }

        public Task BulkInsertAsync(IEnumerable<T> entities)
        {
            return _asyncConnection.InsertAllAsync(entities);
        }

        public Task DeleteAllAsync()
        {
            return _asyncConnection.DeleteAllAsync<T>();
        }

        protected Task DeleteAsync(T entity)
        {
            return _asyncConnection.DeleteAsync(entity);
        }

        protected async Task DeleteBulkAsync(IEnumerable<T> entities)
        {
            // All deletes share one transaction: if any of them throws, the earlier ones are
            // rolled back and the task faults.
            await _asyncConnection.RunInTransactionAsync(db =>
            {
                foreach (var entity in entities)
                {
                    // Deletes by primary key, so each entity needs its key set.
                    db.Delete(entity);
                }
            });
        }

        protected Task<List<T>> SelectAsync(Expression<Func<T, bool>> predicate)
        {
            return _asyncConnection.Table<T>().Where(predicate).ToListAsync();
        }

        protected Task<T> FirstOrDefaultAsync(Expression<Func<T, bool>> predicate)
        {
            return _asyncConnection.Table<T>().Where(predicate).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Returns a List typed as IEnumerable; the await lets the result be upcast.
        /// </summary>
        protected async Task<IEnumerable<T>> OrderByAsync<TValue>(Expression<Func<T, TValue>> orderBy)
        {
            return await _asyncConnection.Table<T>().OrderBy(orderBy).ToListAsync();
        }

        protected async Task<IEnumerable<T>> OrderByDescendingAsync<TValue>(Expression<Func<T, TValue>> orderBy)
        {
            return await _asyncConnection.Table<T>().OrderByDescending(orderBy).ToListAsync();
        }

        #endregion
    }
}
