/*
 * Data access for one entity type, queried by Guid id, by a predicate or by an ISpecification.
 * Reads return a nullable entity, a loaded sequence, a count or an IQueryable; writes take one
 * entity or a range.
 */
using System.Linq.Expressions;

namespace LANBERO.Application.Common;

public interface IRepository<T> : IDisposable where T : class
{
    Task<T?> SingleAsync(Guid id);
    Task<T?> SingleAsync(Expression<Func<T, bool>> predicate);
    Task<T?> SingleAsync(ISpecification<T> specification);
    Task<T?> FirstAsync(ISpecification<T> specification);
    Task<T?> FirstAsync(Expression<Func<T, bool>> predicate);
    Task<IEnumerable<T>> Find(ISpecification<T> specification);
    Task<IEnumerable<T>> Find(Expression<Func<T, bool>> predicate);
    /// <summary>
    /// The query comes back unexecuted, so a caller can add operators or page it with
    /// PaginatedListAsync before it reaches the database.
    /// </summary>
    IQueryable<T> GetQuery(ISpecification<T> specification);
    IQueryable<T> GetQuery(Expression<Func<T, bool>> predicate);
    Task Add(T entity);
    Task AddRange(IEnumerable<T> entities);
    void Update(T entity);
    void Remove(T entity);
    void RemoveRange(IEnumerable<T> entities);
    Task<bool> Contains(ISpecification<T> specification);
    Task<bool> Contains(Expression<Func<T, bool>> predicate);
    Task<int> Count(ISpecification<T> specification);
    Task<int> Count(Expression<Func<T, bool>> predicate);
    Task<int> Count();
    Task<T?> FindById<K>(K id);
    string GetSQL(ISpecification<T> spec);
}

/// <summary>
/// A repository of aggregate roots, whose lookups expect the entity to exist.
/// </summary>
public interface IDomainRepository<T> where T : class
{
    Task<T> SingleAsync(Guid id);
    Task<T> Find(ISpecification<T> specification);
}
