/*
 * Generic SQLite-net repository that gives an entity type key lookups, filtered and sorted
 * queries, inserts, updates, upserts and deletes over one connection taken from the context. A
 * static lock object wraps every call. Because it is static in a generic class, each closed type
 * such as Repository<OrderConfirmation, string> has its own lock, and subclasses share the lock of
 * their base closed type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using OrderCentral.Xamarin.DataAccess.Abstractions;
using OrderCentral.Xamarin.Domain.Models.Base;
using SQLite;

namespace OrderCentral.Xamarin.DataAccess.Implementations
{
    public class Repository<T, TPrimaryKey> : IRepository<T, TPrimaryKey>
        where T : IBaseEntity<TPrimaryKey>, new()
    {
        /// <summary>
        /// There is one instance per closed generic type, not one for the whole application.
        /// </summary>
        protected static readonly object DbLock = new object();
        /// <summary>
        /// Taken from the context; this class neither opens nor closes it.
        /// </summary>
        protected readonly SQLiteConnection Connection;

        public Repository(ISqLiteContext context)
        {
            lock (DbLock)
            {
                Connection = context.Connection;
            }
        }

        public virtual IEnumerable<T> All()
        {
            lock (DbLock)
            {
                // The query runs here, while the lock is held.
                return Connection.Table<T>().ToList();
            }
        }

        public virtual T Get(TPrimaryKey id)
        {
            lock (DbLock)
            {
                // SQLite-net's Find returns null when no row has this key.
                return Connection.Find<T>(id);
            }
        }

        /// <summary>
        /// Both arguments are optional, and with both null every row is returned. TValue is only
        /// the sort key type, so callers still have to name it even without orderBy.
        /// </summary>
        public virtual List<T> Get<TValue>(Expression<Func<T, bool>> predicate = null, Expression<Func<T, TValue>> orderBy = null)
        {
            lock (DbLock)
            {
                var query = Connection.Table<T>();
                if (predicate != null)
                {
                    query = query.Where(predicate);
                }

                if (orderBy != null)
                {
                    query = query.OrderBy(orderBy);
                }

                // ToList executes the query while the lock is still held.
                return query.ToList();
            }
        }

        public virtual T Get(Expression<Func<T, bool>> predicate)
        {
            lock (DbLock)
            {
                // Returns the first row matching the predicate, or null if none matches.
                return Connection.Find(predicate);
            }
        }

        public virtual int Insert(T entity)
        {
            lock (DbLock)
            {
                return Connection.Insert(entity);
            }
        }

        public int InsertAll(IEnumerable<T> entities)
        {
            lock (DbLock)
            {
                // If any insert throws, the whole batch is rolled back. The result counts the
                // inserted rows.
                return Connection.InsertAll(entities, true); // All insert operations in one transaction
            }
        }

        public virtual int Update(T entity)
        {
            lock (DbLock)
            {
                return Connection.Update(entity);
            }
        }

        /// <summary>
        /// Tries Update first and falls back to Insert, then reports which path ran. Example: an
        /// entity whose key matches no row makes Update return 0, so Insert runs and the result
        /// says Insert.
        /// </summary>
        public virtual RepositoryResult<T> Upsert(T entity)
        {
            lock (DbLock)
            {
                if (Connection.Update(entity) > 0) // If update succeeded
                {
                    return new RepositoryResult<T>(entity, UpsertAction.Update);
                }

                if (Connection.Insert(entity) > 0) // If insert succeeded
                {
                    // For int keys, the key SQLite assigned is read back onto the entity so the
                    // caller sees the new Id. Other key types keep the key they were given.
                    if (typeof(TPrimaryKey) == typeof(int)) // If id is int
                    {
                        // LastInsertRowid is a 64-bit row id narrowed to int here.
                        var lastInsertRowId = (int)SQLite3.LastInsertRowid(Connection.Handle);
                        entity.Id = (TPrimaryKey) (object)lastInsertRowId;
                    }
                    return new RepositoryResult<T>(entity, UpsertAction.Insert);
                }

                // Reached when Insert affects no rows without throwing. Exceptions from Update or
                // Insert are not caught and pass to the caller.
                return new RepositoryResult<T>(entity, UpsertAction.Error);
            }
        }

        public virtual int Delete(T entity)
        {
            lock (DbLock)
            {
                return Connection.Delete(entity);
            }
        }

        public virtual int Delete(TPrimaryKey primaryKey)
        {
            lock (DbLock)
            {
                // Returns 0 when no row has this key.
                return Connection.Delete<T>(primaryKey);
            }
        }

        public int InsertOrReplaceAll(IEnumerable<T> entities)
        {
            lock (DbLock)
            {
                // Rows whose primary key already exists are replaced, and the others are inserted.
                return Connection.InsertOrReplaceAll(entities, true); // All insert operations in one transaction
            }
        }

        public virtual int DeleteAll()
        {
            lock (DbLock)
            {
                // Removes every row from T's table and returns the number deleted.
                return Connection.DeleteAll<T>();
            }
        }
    }
}
