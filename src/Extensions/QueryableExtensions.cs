/*
 * Composes optional query shaping steps onto an EF Core query: caller-supplied include functions,
 * run in order with each one's output fed to the next, and an opt-in switch to no-tracking.
 */
using Microsoft.EntityFrameworkCore;

namespace BELDEREN.EFCore.Extensions;

public static class QueryableExtensions
{
    public static IQueryable<TEntity> ApplyIncludes<TEntity>(
        this IQueryable<TEntity> query,
        IReadOnlyCollection<Func<IQueryable<TEntity>, IQueryable<TEntity>>>? includes)
        where TEntity : class
    {
        if (includes == null || includes.Count == 0)
            return query;

        foreach (var include in includes)
        {
            // A null entry throws here, after the entries before it have already been composed
            // into the local query.
            ArgumentNullException.ThrowIfNull(include);
            query = include(query);
        }
        return query;
    }

    public static IQueryable<TEntity> ApplyIncludes<TEntity>(
       this IQueryable<TEntity> query,
       Func<IQueryable<TEntity>, IQueryable<TEntity>>? includes)
       where TEntity : class
    {
        if (includes == null)
            return query;

        return includes(query);
    }

    public static IQueryable<TEntity> ApplyNoTracking<TEntity>(
        this IQueryable<TEntity> query,
        bool asNoTracking)
        where TEntity : class
    {
        return asNoTracking ? query.AsNoTracking() : query;
    }
}
