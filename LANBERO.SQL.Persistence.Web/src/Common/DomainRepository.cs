/*
 * Narrows the generic repository to domain entities, adding lookup by id and a query driven by a
 * specification.
 */
using System;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using LANBERO.Application.Common;
using LANBERO.Domain.Common;

namespace LANBERO.SQL.Persistence.Web.Common;

public abstract class DomainRepository<T> : Repository<T>, IDomainRepository<T>
    where T: DomainEntity
{
    public async Task<T> SingleAsync(Guid id) => await base.SingleAsync(id);

    /// <summary>
    /// EF Core's SingleAsync throws when the specification matches no rows or more than one, so
    /// callers get exactly one entity.
    /// </summary>
    public async Task<T> Find(ISpecification<T> specification) =>
        await ApplySpecification(specification).SingleAsync();

    public DomainRepository(DbContextBase context) : base(context)
    {
    }
}
