using System.Linq.Expressions;

namespace LANBERO.Application.Common;

/// <summary>
/// A query description: filter, includes, ordering, paging and tracking. Total is the number of
/// matching rows before paging, written when a paged query is built.
/// </summary>
public interface ISpecification<T> where T : class
{
    Expression<Func<T, bool>>? Criteria { get; }
    IReadOnlyList<Expression<Func<T, object>>> Includes { get; }
    IReadOnlyList<string> IncludeStrings { get; }
    Expression<Func<T, object>>? OrderBy { get; }
    Expression<Func<T, object>>? OrderByDescending { get; }
    int Skip { get; }
    int Take { get; }
    bool IsPagingEnabled { get; }
    bool NoTracking { get; }
    int Total { get; set; }
}
