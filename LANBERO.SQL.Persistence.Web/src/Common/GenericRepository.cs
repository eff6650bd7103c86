using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using LANBERO.Application.Common;
using LANBERO.Persistence.Common;

namespace LANBERO.SQL.Persistence.Web.Common;

/// <summary>
/// A repository for any entity class, whatever its key; lookups by Guid use the entity's key.
/// </summary>
public class GenericRepository<T>(DbContextBase context) : IRepository<T> where T : class
{
    /// <summary>
    /// The set is taken once, from a context that the unit of work owns and disposes.
    /// </summary>
    private readonly DbSet<T> dbSet = context.Set<T>();

    /// <summary>
    /// FindAsync returns a tracked entity first and queries only when none matches; the Guid must
    /// be the whole key.
    /// </summary>
    public async Task<T?> SingleAsync(Guid id) => await dbSet.FindAsync(id);
    /// <summary>
    /// SingleOrDefault returns null when nothing matches and throws when more than one row does.
    /// </summary>
    public async Task<T?> SingleAsync(Expression<Func<T, bool>> predicate) => await dbSet.Where(predicate).SingleOrDefaultAsync();
    public async Task<T?> SingleAsync(ISpecification<T> specification) => await GetQuery(specification).SingleOrDefaultAsync();
    /// <summary>
    /// Without an ordering in the specification, which match comes first is up to the database.
    /// </summary>
    public async Task<T?> FirstAsync(ISpecification<T> specification) => await GetQuery(specification).FirstOrDefaultAsync();
    public async Task<T?> FirstAsync(Expression<Func<T, bool>> predicate) => await dbSet.Where(predicate).FirstOrDefaultAsync();
    public async Task<IEnumerable<T>> Find(ISpecification<T> specification) => await GetQuery(specification).ToListAsync();
    public async Task<IEnumerable<T>> Find(Expression<Func<T, bool>> predicate) => await dbSet.Where(predicate).ToListAsync();
    public IQueryable<T> GetQuery(ISpecification<T> specification) => SpecificationEvaluator<T>.GetQuery(dbSet.AsQueryable(), specification);
    public IQueryable<T> GetQuery(Expression<Func<T, bool>> predicate) => dbSet.Where(predicate);
    /// <summary>
    /// Added entities are only tracked; nothing reaches the database until the context saves.
    /// </summary>
    public async Task Add(T entity) => await dbSet.AddAsync(entity);
    public async Task AddRange(IEnumerable<T> entities) => await dbSet.AddRangeAsync(entities);
    public void Update(T entity) => dbSet.Update(entity);
    public void Remove(T entity) => dbSet.Remove(entity);
    public void RemoveRange(IEnumerable<T> entities) => dbSet.RemoveRange(entities);
    public async Task<bool> Contains(ISpecification<T> specification) => await Count(specification) > 0;
    public async Task<bool> Contains(Expression<Func<T, bool>> predicate) => await Count(predicate) > 0;
    public async Task<int> Count(ISpecification<T> specification) => await GetQuery(specification).CountAsync();
    public async Task<int> Count(Expression<Func<T, bool>> predicate) => await dbSet.CountAsync(predicate);
    public async Task<int> Count() => await dbSet.CountAsync();
    public async Task<T?> FindById<K>(K id) => await dbSet.FindAsync(id);
    /// <summary>
    /// ToQueryString renders the SQL without running it.
    /// </summary>
    public string GetSQL(ISpecification<T> spec) => GetQuery(spec).ToQueryString();

    /// <summary>
    /// The context belongs to the unit of work, which disposes it.
    /// </summary>
    public void Dispose() => GC.SuppressFinalize(this);
}
