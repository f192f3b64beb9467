/*
 * Shared storage contract for entities with a typed primary key. It covers lookup by key or
 * predicate, filtered and sorted queries, single and batch inserts, update, upsert, deletes and
 * batch insert-or-replace. UpsertAction tells which path an upsert took.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using OrderCentral.Xamarin.Domain.Models.Base;

namespace OrderCentral.Xamarin.DataAccess.Abstractions
{
    public interface IRepository<T, in TPrimaryKey>
        where T : IBaseEntity<TPrimaryKey>, new()
    {
        IEnumerable<T> All();
        T Get(TPrimaryKey id);
        List<T> Get<TValue>(Expression<Func<T, bool>> predicate = null, Expression<Func<T, TValue>> orderBy = null);
        T Get(Expression<Func<T, bool>> predicate);
        int Insert(T entity);
        int InsertAll(IEnumerable<T> entities);
        int Update(T entity);
        RepositoryResult<T> Upsert(T entity);
        int Delete(T entity);
        int Delete(TPrimaryKey primaryKey);
        int DeleteAll();
        int InsertOrReplaceAll(IEnumerable<T> entities);
    }

    public enum UpsertAction
    {
        /// <summary>
        /// Error has value 0, so a default UpsertAction reads as Error.
        /// </summary>
        Error,
        Insert,
        Update,
        /// <summary>
        /// The names the services use for the same three outcomes.
        /// </summary>
        None = Error,
        Added = Insert,
        Inserted = Insert,
        Updated = Update
    }
}
