/*
 * A unit of work that hands out repositories and saves their changes in one call, optionally with
 * an IIntegrationEventMapper. It also exposes an EF Core transaction and raw SQL.
 */
using Microsoft.EntityFrameworkCore.Storage;
using LANBERO.Domain.ValueObjects;

namespace LANBERO.Application.Common;

/// <summary>
/// One save and one transaction over the repositories it hands out.
/// </summary>
public interface IUnitOfWork : IDisposable
{
    IRepository<TEntity> GetRepository<TEntity>(bool outofScope = false) where TEntity : class;

    IRepository<TEntity> GetGenericRepository<TEntity>(bool outofScope = false) where TEntity : class;

    /// <summary>
    /// The outcome is a Result with an int Value; ResultExtensions.GetResult turns a failed one
    /// into an exception.
    /// </summary>
    Task<Result<int>> SaveChangesAsync(IIntegrationEventMapper? eventMapper = null, CancellationToken cancellationToken = default);

    IDbContextTransaction BeginTransaction();

    void CommitTransaction();

    void RollBackTransaction();

    Task ExecuteSqlAsync(string sql);

    IQueryable<T> QuerySqlAsync<T>(string sql) where T : class;

    void ClearTrackedChanges();
}
