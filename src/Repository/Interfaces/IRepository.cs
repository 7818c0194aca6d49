/*
 * Generic async data access for entities keyed by TKey. Add, Update and Delete only stage changes,
 * which reach the database when IUnitOfWork.SaveChangesAsync runs. The Bulk methods execute
 * straight away and return the number of affected rows. Optional includes functions reshape the
 * base query before it runs.
 */
using System.Linq.Expressions;
using AppEngine.Tools.OperationResults;
using BELDEREN.Shared.Entities.Interfaces;
using Microsoft.EntityFrameworkCore.Query;

namespace BELDEREN.EFCore.Repository.Interfaces;

public interface IRepository<TEntity, TKey>
    where TEntity : class, IEntity<TKey>
    where TKey : IEquatable<TKey>
{
    /// <summary>
    /// The tests show soft-deleted rows coming back with ignoreQueryFilters set, both with
    /// nameQueryFilters "SoftDelete" and with no name.
    /// </summary>
    Task<List<TEntity>> GetAllAsync(
        Func<IQueryable<TEntity>, IQueryable<TEntity>>? includes = null,
        bool ignoreQueryFilters = false,
        string? nameQueryFilters = null,
        CancellationToken cancellationToken = default);
    Task<TEntity?> GetByIdAsync(TKey id, CancellationToken cancellationToken = default);
    Task<TEntity?> GetByIdIncludeAsync(
        TKey id,
        Func<IQueryable<TEntity>, IQueryable<TEntity>>? includes = null,
        CancellationToken cancellationToken = default);
    Task<bool> ExistsAsync(TKey id, CancellationToken cancellationToken = default);
    Task<int> CountAsync(CancellationToken cancellationToken = default);
    /// <summary>
    /// pageNumber starts at 1, and 0 throws ArgumentOutOfRangeException. With 3 rows, page 2 of
    /// size 2 holds one item, TotalCount is 3 and HasNextPage is false.
    /// </summary>
    Task<PaginatedList<TEntity>> GetPagedAsync(
        int pageNumber,
        int pageSize,
        Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy,
        CancellationToken cancellationToken = default);
    Task<TEntity?> FirstOrDefaultAsync(
        Expression<Func<TEntity, bool>> predicate,
        Func<IQueryable<TEntity>, IQueryable<TEntity>>? includes = null,
        CancellationToken cancellationToken = default);
    Task<List<TEntity>> WhereAsync(
        Expression<Func<TEntity, bool>> predicate,
        Func<IQueryable<TEntity>, IQueryable<TEntity>>? includes = null,
        CancellationToken cancellationToken = default);

    void Add(TEntity entity);
    void AddRange(IEnumerable<TEntity> entities);
    void Update(TEntity entity);
    void UpdateRange(IEnumerable<TEntity> entities);
    /// <summary>
    /// The predicate chooses the rows: the tests pass an empty entities list and still update every
    /// match.
    /// </summary>
    Task<int> BulkUpdateRangeAsync(
        IEnumerable<TEntity> entities,
        Expression<Func<TEntity, bool>> predicate,
        Action<UpdateSettersBuilder<TEntity>> updateAction);
    void Delete(TEntity entity);
    void DeleteRange(IEnumerable<TEntity> entities);
    Task<int> BulkDeleteRangeAsync(IEnumerable<TEntity> entities, Expression<Func<TEntity, bool>> predicate);
}
