/*
 * Implements a generic repository over one DbSet taken from the injected context. Most reads build
 * no-tracking queries with optional include functions from QueryableExtensions and run them at
 * once, while the key lookups use FindAsync, which can return an entity the context already
 * tracks. Add, update and delete only stage changes in the context, which reach the database only
 * when the context is saved, but the bulk methods issue a SQL update or delete immediately.
 * GetAllAsync routes its filter choices through GetQueryBase, and GetPagedAsync checks its
 * arguments through ValidatePagingOrdering first.
 */
using System.Linq.Expressions;
using AppEngine.Tools.OperationResults;
using BELDEREN.EFCore.Extensions;
using BELDEREN.EFCore.Repository.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using BELDEREN.Shared.Entities.Interfaces;

namespace BELDEREN.EFCore.Repository;

public class EfRepository<TEntity, TKey, TDbContext> : IRepository<TEntity, TKey>
    where TEntity : class, IEntity<TKey>
    where TKey : IEquatable<TKey>
    where TDbContext : DbContext
{
    /// <summary>
    /// Taken once in the constructor, so every call works on the same context instance for this
    /// repository's lifetime.
    /// </summary>
    private readonly DbSet<TEntity> set;

    public EfRepository(TDbContext dbContext)
    {
        ArgumentNullException.ThrowIfNull(dbContext);
        set = dbContext.Set<TEntity>();
    }

    #region Querying
    public Task<List<TEntity>> GetAllAsync(
        Func<IQueryable<TEntity>, IQueryable<TEntity>>? includes = null,
        bool ignoreQueryFilters = false,
        string? nameQueryFilters = null,
        CancellationToken cancellationToken = default)
    {
        var query = GetQueryBase(includes, ignoreQueryFilters, nameQueryFilters);
        return query.ToListAsync(cancellationToken);
    }

    public async Task<TEntity?> GetByIdAsync(TKey id, CancellationToken cancellationToken = default)
    {
        // FindAsync checks the context's tracked entities first and queries the database only on a
        // miss; a found entity is tracked, unlike the results of the other reads.
        return await set.FindAsync([id], cancellationToken);
    }

    public Task<TEntity?> GetByIdIncludeAsync(
        TKey id,
        Func<IQueryable<TEntity>, IQueryable<TEntity>>? includes = null,
        CancellationToken cancellationToken = default)
    {
        // Unlike GetByIdAsync, this always queries the database and returns an untracked entity,
        // so the includes can load related data.
        var query = set.AsNoTracking().ApplyIncludes(includes);
        return query.FirstOrDefaultAsync(entity => entity.Id.Equals(id), cancellationToken);
    }

    public Task<bool> ExistsAsync(TKey id, CancellationToken cancellationToken = default)
    {
        // Loads the whole entity through FindAsync and reports whether one came back, so an entity
        // the context already tracks answers without a database query.
        return set.FindAsync([id], cancellationToken).AsTask().ContinueWith(t => t.Result != null, cancellationToken);
    }

    public Task<int> CountAsync(CancellationToken cancellationToken = default)
    {
        return set.CountAsync(cancellationToken);
    }

    public async Task<PaginatedList<TEntity>> GetPagedAsync(
        int pageNumber,
        int pageSize,
        Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy,
        CancellationToken cancellationToken = default)
    {
        ValidatePagingOrdering(pageNumber, pageSize, orderBy);

        var query = orderBy(set.AsNoTracking());

        // Counting the ordered query and then fetching the page are two separate database queries.
        var totalCount = await query.CountAsync(cancellationToken);

        // For page 3 of size 10, Skip is 20 and Take is 10, returning rows 21 to 30 of the ordered
        // result.
        var items = await query
            .Skip((pageNumber - 1) * pageSize)
            .Take(pageSize)
            .ToListAsync(cancellationToken);

        return new PaginatedList<TEntity>
        {
            Items = items,
            PageIndex = pageNumber,
            PageSize = pageSize,
            TotalCount = totalCount,
            HasNextPage = pageNumber * pageSize < totalCount
        };
    }

    public async Task<TEntity?> FirstOrDefaultAsync(
        Expression<Func<TEntity, bool>> predicate,
        Func<IQueryable<TEntity>, IQueryable<TEntity>>? includes = null,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(predicate);

        var query = set.AsNoTracking().ApplyIncludes(includes);
        return await query.FirstOrDefaultAsync(predicate, cancellationToken);
    }

    public async Task<List<TEntity>> WhereAsync(
        Expression<Func<TEntity, bool>> predicate,
        Func<IQueryable<TEntity>, IQueryable<TEntity>>? includes = null,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(predicate);

        var query = set.AsNoTracking().ApplyIncludes(includes);
        return await query.Where(predicate).ToListAsync(cancellationToken);
    }
    #endregion

    #region Updates

    public void Add(TEntity entity)
    {
        ArgumentNullException.ThrowIfNull(entity);
        set.Add(entity);
    }

    public void AddRange(IEnumerable<TEntity> entities)
    {
        ArgumentNullException.ThrowIfNull(entities);
        set.AddRange(entities);
    }

    public void Update(TEntity entity)
    {
        ArgumentNullException.ThrowIfNull(entity);
        set.Update(entity);
    }

    public void UpdateRange(IEnumerable<TEntity> entities)
    {
        ArgumentNullException.ThrowIfNull(entities);
        set.UpdateRange(entities);
    }

    /// <summary>
    /// Runs one SQL UPDATE over the rows matching predicate when awaited, outside SaveChanges, so
    /// tracked copies of those rows keep their old values in the context.
    /// </summary>
    public async Task<int> BulkUpdateRangeAsync(
    IEnumerable<TEntity> entities,
    Expression<Func<TEntity, bool>> predicate,
    Action<UpdateSettersBuilder<TEntity>> updateAction)
    {
        ArgumentNullException.ThrowIfNull(entities);
        ArgumentNullException.ThrowIfNull(updateAction);
        return await set
            .Where(predicate)
            .ExecuteUpdateAsync(updateAction);
    }

    public void Delete(TEntity entity)
    {
        ArgumentNullException.ThrowIfNull(entity);
        set.Remove(entity);
    }

    public void DeleteRange(IEnumerable<TEntity> entities)
    {
        ArgumentNullException.ThrowIfNull(entities);
        set.RemoveRange(entities);
    }

    /// <summary>
    /// Deletes the rows matching predicate with one SQL DELETE at once, without SaveChanges or the
    /// change tracker.
    /// </summary>
    public async Task<int> BulkDeleteRangeAsync(
        IEnumerable<TEntity> entities,
        Expression<Func<TEntity, bool>> predicate)
    {
        ArgumentNullException.ThrowIfNull(entities);

        return await set
            .Where(predicate)
            .ExecuteDeleteAsync();
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Builds the untracked, include-applied base query for GetAllAsync after choosing which global
    /// query filters stay active.
    /// </summary>
    private IQueryable<TEntity> GetQueryBase(
        Func<IQueryable<TEntity>, IQueryable<TEntity>>? includes = null,
        bool ignoreQueryFilters = false,
        string? nameQueryFilters = null)
    {
        IQueryable<TEntity> query;
        // The flag with a name skips that named filter only; the flag alone skips every filter, and
        // a name alone leaves every filter applied.
        if (ignoreQueryFilters && nameQueryFilters != null)
        {
            query = set
                .AsNoTracking()
                .IgnoreQueryFilters([nameQueryFilters])
                .ApplyIncludes(includes);
        }
        else
        {
            query = (ignoreQueryFilters ? set.IgnoreQueryFilters() : set)
                .AsNoTracking()
                .ApplyIncludes(includes);
        }
        return query;
    }

    private static void ValidatePagingOrdering(
        int pageNumber,
        int pageSize,
        Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy)
    {
        // Both paging values start at 1; zero or a negative value throws, which keeps the Skip
        // offset from going negative.
        ArgumentOutOfRangeException.ThrowIfLessThan(pageNumber, 1);
        ArgumentOutOfRangeException.ThrowIfLessThan(pageSize, 1);
        // orderBy is required so that Skip and Take apply to a defined row order.
        ArgumentNullException.ThrowIfNull(orderBy);
    }
    #endregion
}
