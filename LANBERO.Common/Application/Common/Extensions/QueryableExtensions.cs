using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using LANBERO.Shared.Models;

namespace LANBERO.Application.Common.Extensions;

public static class QueryableExtensions
{
    /// <summary>
    /// Counts the rows, then reads one page of them; page numbers start at 1.
    /// </summary>
    public static async Task<PaginatedList<T>> PaginatedListAsync<T>(this IQueryable<T> source, int pageNumber, int pageSize)
    {
        var count = await source.CountAsync();
        var items = await source.Skip((pageNumber - 1) * pageSize).Take(pageSize).ToListAsync();
        return new PaginatedList<T>(items, count, pageNumber, pageSize);
    }

    /// <summary>
    /// Runs the query and hands each loaded item to perItem before returning them.
    /// </summary>
    public static async Task<List<T>> ProjectToListAsync<T>(this IQueryable<T> source, Action<T> perItem)
    {
        var items = await source.ToListAsync();
        items.ForEach(perItem);
        return items;
    }

    /// <summary>
    /// Both predicates must hold.
    /// </summary>
    public static Expression<Func<T, bool>> Merge<T>(this Expression<Func<T, bool>> first, Expression<Func<T, bool>> second)
    {
        var body = new ParameterReplacer(second.Parameters[0], first.Parameters[0]).Visit(second.Body);
        return Expression.Lambda<Func<T, bool>>(Expression.AndAlso(first.Body, body), first.Parameters);
    }

    private sealed class ParameterReplacer(ParameterExpression from, ParameterExpression to) : ExpressionVisitor
    {
        protected override Expression VisitParameter(ParameterExpression node) => node == from ? to : node;
    }
}
