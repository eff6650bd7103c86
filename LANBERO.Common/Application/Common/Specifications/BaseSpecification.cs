/*
 * Builds query descriptions for the repositories. Criteria comes from the constructor and can be
 * ANDed with a text search that reflection builds over the entity's string properties. Includes,
 * ordering, paging and no-tracking can be set by protected Apply methods in a subclass
 * constructor. They can also be set by the public Add methods, which return the same instance so
 * calls chain. GenericSpecification makes these usable without writing a subclass.
 */
using System.Linq.Expressions;
using System.Reflection;
using LANBERO.Application.Common.Extensions;

namespace LANBERO.Application.Common.Specifications;

public class BaseSpecification<T> : ISpecification<T> where T : class
{
    private readonly List<Expression<Func<T, object>>> includes = new();
    private readonly List<string> includeStrings = new();

    protected BaseSpecification()
    {
    }

    protected BaseSpecification(Expression<Func<T, bool>> criteria)
    {
        Criteria = criteria;
    }

    /// <summary>
    /// The query filter keeps the rows one of whose own text properties contains it; a blank
    /// filter keeps every row.
    /// </summary>
    protected BaseSpecification(Expression<Func<T, bool>>? criteria, string? queryFilter)
    {
        // Merge rewrites the filter's parameter into the criteria's, so x => x.Id == id plus
        // filter "ab" becomes a single lambda: x => x.Id == id && (text match).
        Criteria = criteria;
        if (!string.IsNullOrWhiteSpace(queryFilter))
        {
            var filter = TextFilter(queryFilter);
            Criteria = Criteria is null ? filter : Criteria.Merge(filter);
        }
    }

    protected BaseSpecification(string? queryFilter) : this(null, queryFilter)
    {
    }

    public Expression<Func<T, bool>>? Criteria { get; private set; }
    public IReadOnlyList<Expression<Func<T, object>>> Includes => includes;
    public IReadOnlyList<string> IncludeStrings => includeStrings;
    public Expression<Func<T, object>>? OrderBy { get; private set; }
    public Expression<Func<T, object>>? OrderByDescending { get; private set; }
    public int Skip { get; private set; }
    public int Take { get; private set; }
    public bool IsPagingEnabled { get; private set; }
    public bool NoTracking { get; private set; }
    public int Total { get; set; }

    /// <summary>
    /// Dotted paths such as "Subscription.Plan" load nested navigations, as GetTenantSpecification
    /// does.
    /// </summary>
    protected void AddInclude(string includeString) => includeStrings.Add(includeString);

    protected void AddInclude(Expression<Func<T, object>> include) => includes.Add(include);

    /// <summary>
    /// Page numbers start at 1.
    /// </summary>
    protected void ApplyPaging(int page, int quantity)
    {
        // Page 1 skips nothing; page 3 with quantity 20 skips 40 and takes 20.
        Skip = (page - 1) * quantity;
        Take = quantity;
        IsPagingEnabled = true;
    }

    protected void ApplyOrderBy(Expression<Func<T, object>> orderBy) => OrderBy = orderBy;

    protected void ApplyOrderByDescending(Expression<Func<T, object>> orderByDescending) =>
        OrderByDescending = orderByDescending;

    public BaseSpecification<T> AddIncludes(params string[] includeStrings)
    {
        this.includeStrings.AddRange(includeStrings);
        return this;
    }

    public BaseSpecification<T> AddPaging(int page, int quantity)
    {
        ApplyPaging(page, quantity);
        return this;
    }

    /// <summary>
    /// OrderBy and OrderByDescending are separate slots: setting one leaves the other untouched,
    /// and a repeated call replaces the earlier expression.
    /// </summary>
    public BaseSpecification<T> AddOrderBy(Expression<Func<T, object>> orderBy)
    {
        ApplyOrderBy(orderBy);
        return this;
    }

    public BaseSpecification<T> AddOrderByDesc(Expression<Func<T, object>> orderByDescending)
    {
        ApplyOrderByDescending(orderByDescending);
        return this;
    }

    public BaseSpecification<T> SetNoTracking()
    {
        NoTracking = true;
        return this;
    }

    private static Expression<Func<T, bool>> TextFilter(string queryFilter)
    {
        var parameter = Expression.Parameter(typeof(T), "x");
        var contains = typeof(string).GetMethod(nameof(string.Contains), new[] { typeof(string) })!;
        Expression? body = null;

        // Only public instance string properties with a setter of any accessibility are searched,
        // so get-only computed strings are left out.
        foreach (var property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                     .Where(p => p.PropertyType == typeof(string) && p.GetSetMethod(true) != null))
        {
            var member = Expression.Property(parameter, property);
            // The null check comes first, so AndAlso stops before Contains is called on a null
            // value when the expression runs in memory.
            var test = Expression.AndAlso(
                Expression.NotEqual(member, Expression.Constant(null, typeof(string))),
                Expression.Call(member, contains, Expression.Constant(queryFilter)));
            // Tests are joined with OrElse, so one matching property is enough: with Name and
            // Email, filter "ann" keeps a row where either contains it.
            body = body is null ? test : Expression.OrElse(body, test);
        }

        // A type without a searchable property gives x => false, so any non-blank filter then
        // matches no rows.
        return Expression.Lambda<Func<T, bool>>(body ?? Expression.Constant(false), parameter);
    }
}

/// <summary>
/// A specification built in place from a predicate.
/// </summary>
public class GenericSpecification<T> : BaseSpecification<T> where T : class
{
    public GenericSpecification()
    {
    }

    public GenericSpecification(Expression<Func<T, bool>> predicate) : base(predicate)
    {
    }

    public static GenericSpecification<T> Build() => new();

    public static GenericSpecification<T> Build(Expression<Func<T, bool>> predicate) => new(predicate);
}
