/*
 * Wraps one EF Core DbSet of an IntegrationEntity type taken from the given context, and offers
 * lookups, counts, specification queries and change-tracking calls on it. Queries go either
 * through ApplySpecification, which hands the set to SpecificationEvaluator, or through a plain
 * predicate on the set. Add, Remove and Update only change what the context tracks; nothing
 * reaches the database until the context saves. Disposing clears the set reference and disposes
 * the context, after which the members that dereference _dbSet throw.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using LANBERO.Application.Common;
using LANBERO.Domain.Common;
using LANBERO.Persistence.Common;

namespace LANBERO.SQL.Persistence.Web.Common;

public class Repository<T> : IRepository<T> where T : IntegrationEntity
{
    /// <summary>
    /// Nullable only so Dispose can drop it; the constructor sets it from the context.
    /// </summary>
    protected DbSet<T>? _dbSet;
    protected readonly DbContextBase _context;
    private bool disposed;

    /// <summary>
    /// Returns null when no row has the id; SingleOrDefault throws if more than one does.
    /// </summary>
    public async Task<T?> SingleAsync(Guid id) =>
        await _dbSet!.SingleOrDefaultAsync(x => x.Id == id);

    public async Task<T?> SingleAsync(Expression<Func<T, bool>> predicate) =>
        await _dbSet!.Where(predicate).SingleOrDefaultAsync();

    public Repository(DbContextBase context)
    {
        _context = context;
        _dbSet = _context.Set<T>();
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                _dbSet = null;
                _context?.Dispose();
            }
        }

        // Set outside the check, so repeated calls do nothing more.
        disposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    public async Task Add(T entity) =>
        await _dbSet!.AddAsync(entity);

    public async Task AddRange(IEnumerable<T> entities) =>
        await _dbSet!.AddRangeAsync(entities);

    /// <summary>
    /// Counts every match and compares with zero, so a specification matching 3 rows gives Count 3
    /// and true.
    /// </summary>
    public async Task<bool> Contains(ISpecification<T> specification) =>
        await Count(specification) > 0;

    public async Task<bool> Contains(Expression<Func<T, bool>> predicate) =>
        await Count(predicate) > 0;

    public async Task<int> Count(ISpecification<T> specification) =>
        await ApplySpecification(specification).CountAsync();

    public async Task<int> Count(Expression<Func<T, bool>> predicate) =>
        await _dbSet!.Where(predicate).CountAsync();

    public async Task<int> Count() =>
        await _dbSet!.CountAsync();


    public async Task<IEnumerable<T>> Find(ISpecification<T> specification) =>
        await ApplySpecification(specification).ToListAsync();

    public IQueryable<T> GetQuery(ISpecification<T> specification) =>
        ApplySpecification(specification);

    /// <summary>
    /// FindAsync returns an already tracked instance with that key before querying the database; K
    /// must match the key's type.
    /// </summary>
    public async Task<T?> FindById<K>(K id) => await _dbSet!.FindAsync(id);

    public void Remove(T entity)
    {
        // A detached entity is attached first so the context tracks it before Remove marks it
        // Deleted.
        Attach(entity);
        _dbSet!.Remove(entity);
    }

    void Attach(T entity)
    {
        //set an un-tracked entity into a tracked entity
        if (_context.Entry(entity).State == EntityState.Detached)
        {
            // Attaching puts the entity in the Unchanged state.
            _dbSet!.Attach(entity);
        }
    }

    public void RemoveRange(IEnumerable<T> entities)
    {
        foreach (var item in entities)
        {
            Attach(item);
        }

        _dbSet!.RemoveRange(entities);
    }

    public void Update(T entity)
    {        
        if (entity is null)
        {
            throw new ArgumentNullException("Cannot update a null or empty item");
        }
        // Find checks tracked entities first, then the database.
        var itemToUpdate = _dbSet!.Find(entity.Id);

        if (itemToUpdate is null)
        {
            // No existing row was found, so the passed instance is attached and marked Modified,
            // making the save write all its properties.
            _dbSet.Attach(entity);
            _context.Entry(entity).State = EntityState.Modified;
        }
        else
        {
            // If the passed instance is itself the tracked one, its changes are already tracked
            // and nothing is copied.
            if (_context.Entry(entity).State == EntityState.Detached)
            {
                // Copies the detached entity's values onto the tracked instance, so only changed
                // properties are marked modified.
                _context.Entry(itemToUpdate).CurrentValues.SetValues(entity);
            }
        }

    }

    /// <summary>
    /// ToQueryString renders the SQL for the specification without running it.
    /// </summary>
    public string GetSQL(ISpecification<T> spec) => SpecificationEvaluator<T>.GetQuery(_dbSet!.AsQueryable(), spec).ToQueryString();

    protected IQueryable<T> ApplySpecification(ISpecification<T> spec) => 
        SpecificationEvaluator<T>.GetQuery(_dbSet!.AsQueryable(), spec);

    public async Task<T?> SingleAsync(ISpecification<T> specification) => 
        await ApplySpecification(specification).SingleOrDefaultAsync();

    public IQueryable<T> GetQuery(Expression<Func<T, bool>> predicate) => 
        _dbSet!.Where(predicate);

    /// <summary>
    /// Which row comes first depends on any ordering the specification adds.
    /// </summary>
    public async Task<T?> FirstAsync(ISpecification<T> specification) => 
        await ApplySpecification(specification).FirstOrDefaultAsync();
    public async Task<T?> FirstAsync(Expression<Func<T, bool>> predicate) => 
        await _dbSet!.Where(predicate).FirstOrDefaultAsync();

    public async Task<IEnumerable<T>> Find(Expression<Func<T, bool>> predicate) => 
        await _dbSet!.Where(predicate).ToListAsync();

    public DbSet<T> GetDbSet() => _dbSet!;
}
