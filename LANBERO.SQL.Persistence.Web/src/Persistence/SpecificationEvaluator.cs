using Microsoft.EntityFrameworkCore;
using LANBERO.Application.Common;

namespace LANBERO.Persistence.Common;

/// <summary>
/// Turns a specification into a query: filter, includes, ordering, paging and tracking. A paged
/// specification gets the count of all matching rows in Total.
/// </summary>
public static class SpecificationEvaluator<T> where T : class
{
    public static IQueryable<T> GetQuery(IQueryable<T> input, ISpecification<T> specification)
    {
        var query = input;

        if (specification.Criteria is not null)
        {
            query = query.Where(specification.Criteria);
        }

        query = specification.Includes.Aggregate(query, (current, include) => current.Include(include));
        query = specification.IncludeStrings.Aggregate(query, (current, include) => current.Include(include));

        if (specification.OrderBy is not null)
        {
            query = query.OrderBy(specification.OrderBy);
        }
        else if (specification.OrderByDescending is not null)
        {
            query = query.OrderByDescending(specification.OrderByDescending);
        }

        if (specification.IsPagingEnabled)
        {
            specification.Total = query.Count();
            query = query.Skip(specification.Skip).Take(specification.Take);
        }

        return specification.NoTracking ? query.AsNoTracking() : query;
    }
}
