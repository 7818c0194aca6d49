/*
 * Commits everything staged on the injected context with one SaveChangesAsync call. That call runs
 * the context's save interceptors and returns EF Core's count of entries written.
 */
using BELDEREN.EFCore.UnitOfWork.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace BELDEREN.EFCore.UnitOfWork;

public class EfUnitOfWork<TDbContext> : IUnitOfWork
    where TDbContext : DbContext
{
    private readonly TDbContext dbContext;

    public EfUnitOfWork(TDbContext dbContext)
    {
        ArgumentNullException.ThrowIfNull(dbContext);
        this.dbContext = dbContext;
    }

    public Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
    {
        return dbContext.SaveChangesAsync(cancellationToken);
    }
}
