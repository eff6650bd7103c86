/*
 * Owns one DbContextBase shared by every cached repository it hands out, so changes made through
 * any of them are saved together by SaveChangesAsync. Repositories are built by reflection on
 * first request and cached in a Hashtable keyed by their closed generic type for the life of the
 * unit of work. SaveChangesAsync turns exceptions into a Result instead of throwing, with its own
 * code for duplicate-key violations. The transaction, raw SQL and change-tracker helpers act
 * directly on the same context.
 */
using System.Collections;
using Microsoft.Data.SqlClient;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using LANBERO.Application.Common;
using LANBERO.Domain.Common;
using LANBERO.Domain.ValueObjects;

namespace LANBERO.SQL.Persistence.Web.Common;

public class UnitOfWork(DbContextBase dbContext) : IUnitOfWork
{
    private readonly DbContextBase _context = dbContext;
    /// <summary>
    /// Null until the first cached repository is requested.
    /// </summary>
    private Hashtable? _repositories;
    private bool disposed;

    protected virtual void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                // The context is disposed before the cached repositories, which then dispose it
                // again themselves.
                _context.Dispose();
                // Any exception is swallowed here, including the one raised when no repository was
                // ever requested and _repositories is still null.
                try
                {
                    foreach (var item in _repositories!.Values)
                    {
                        ((IDisposable)item!).Dispose();
                    }
                }
                catch { }
            }
        }

        disposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Used to retrieve a repository for an entity. Using this method the same context will be shared across the repositories.
    /// </summary>
    public IRepository<TEntity> GetGenericRepository<TEntity>(bool outofScope=false) where TEntity : class
    {
        _repositories ??= [];

        // The cache key is the closed repository type, so this cache entry is apart from
        // GetRepository's and from entities of the same simple name.
        var type = typeof(GenericRepository<TEntity>);

        if (!_repositories.ContainsKey(type))
        {
            // The shared context is passed as the repository's constructor argument.
            var repositoryInstance =
                Activator.CreateInstance(type, _context);

            _repositories.Add(type, repositoryInstance);
        }

        return (IRepository<TEntity>)_repositories[type]!;
    }

    /// <summary>
    /// Used to retrieve a repository for an entity. Using this method the same context will be shared across the repositories.
    /// </summary>
    public IRepository<TEntity> GetRepository<TEntity>(bool outofScope=false) where TEntity : class
    {
        // Builds a fresh repository on the context returned by Clone; it is not cached, so this
        // unit of work never disposes it.
        if (outofScope)
        {
            var repositoryType = typeof(Repository<>);

            var repositoryInstance =
                Activator.CreateInstance(repositoryType.MakeGenericType(typeof(TEntity)), _context.Clone());

            return (IRepository<TEntity>)repositoryInstance!;
        }

        _repositories ??= [];

        // One cached Repository<TEntity> per entity type, e.g. two calls for the same TEntity
        // return the same instance.
        var type = typeof(Repository<>).MakeGenericType(typeof(TEntity));

        if (!_repositories.ContainsKey(type))
        {
            var repositoryInstance =
                Activator.CreateInstance(type, _context);

            _repositories.Add(type, repositoryInstance);
        }

        return (IRepository<TEntity>)_repositories[type]!;
    }
 
    public async Task<Result<int>> SaveChangesAsync(IIntegrationEventMapper? eventMapper = null, CancellationToken cancellationToken = default)
    {
        try
        {
            // On success the result holds the number of state entries written.
            return Result<int>.Success(await _context.SaveChangesAsync(cancellationToken));
        }
        catch (DbUpdateException ex)
        {
            if (IsDuplicateKeyViolation(ex))
            {
                // Failure code 1010 lets callers tell a duplicate key apart from other save
                // failures.
                return Result<int>.Failure(ex.GetBaseException().Message, 1010);
            }
            else
            {
                return Result<int>.Failure(ex.GetBaseException().Message);
            }
        }
        catch (Exception ex)
        {
            // Any other exception also becomes a failure carrying the innermost exception's
            // message.
            return Result<int>.Failure(ex.GetBaseException().Message);
        }
    }

    private bool IsDuplicateKeyViolation(DbUpdateException ex)
    {
        // SQL Server duplicate key error codes, and SQLite's unique and primary key constraint codes
        return ex.InnerException is SqlException sqlEx &&
               (sqlEx.Number == 2627 || sqlEx.Number == 2601) ||
               ex.InnerException is SqliteException sqliteEx &&
               (sqliteEx.SqliteExtendedErrorCode == 2067 || sqliteEx.SqliteExtendedErrorCode == 1555);
    }

    /// <summary>
    /// Commit and rollback below act on the context's current transaction.
    /// </summary>
    public IDbContextTransaction BeginTransaction() => _context.Database.BeginTransaction();

    public void CommitTransaction() => _context.Database.CommitTransaction();

    public void RollBackTransaction() => _context.Database.RollbackTransaction();

    public async Task ExecuteSqlAsync(string sql)
    {
        // Empty or whitespace SQL is skipped without touching the database.
        if (string.IsNullOrWhiteSpace(sql))
        {
            return;
        }

        await _context.Database.ExecuteSqlRawAsync(sql);
    }

    /// <summary>
    /// Returns a deferred query; the SQL runs only when the result is enumerated.
    /// </summary>
    public IQueryable<T> QuerySqlAsync<T>(string sql) where T : class
    {
        return _context.Set<T>()
            .FromSqlRaw(sql);
    }

    public void ClearTrackedChanges()
    {
        IEnumerable<Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry> entries = _context.ChangeTracker.Entries();
        foreach (var entry in entries)
        {
            // Only IntegrationEntity entries are detached; other tracked entities keep their
            // state.
            if (entry.Entity is IntegrationEntity)
            {
                entry.State = EntityState.Detached;
            }
        }
    }
}
