/*
 * Just before the context saves, stamps creation fields on added IAuditable entries and update
 * fields on modified ones, taking the user from ICurrentUserService. The async hook runs the same
 * synchronous logic, so both save paths stamp alike.
 */
using BELDEREN.Shared.Entities.Interfaces;
using BELDEREN.Shared.Services.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace BELDEREN.Shared.Interceptors;

public class AuditSaveChangesInterceptor : SaveChangesInterceptor
{
    private readonly ICurrentUserService currentUserService;

    public AuditSaveChangesInterceptor(ICurrentUserService currentUserService)
    {
        ArgumentNullException.ThrowIfNull(currentUserService);
        this.currentUserService = currentUserService;
    }

    public override InterceptionResult<int> SavingChanges(DbContextEventData eventData, InterceptionResult<int> result)
    {
        // Read once, so every entry in one save gets the same UTC time.
        var now = DateTime.UtcNow;
        // A null context yields no entries. Deleted and Unchanged entries are left as they are.
        foreach (var entry in eventData.Context?.ChangeTracker.Entries<IAuditable>() ?? [])
        {
            if (entry.State == EntityState.Added)
            {
                entry.Entity.CreatedAt = now;
                entry.Entity.CreatedBy = currentUserService.UserId;
            }
            else if (entry.State == EntityState.Modified)
            {
                entry.Entity.UpdatedAt = now;
                entry.Entity.UpdatedBy = currentUserService.UserId;
            }
        }
        // The result is passed on unchanged, so this hook never suppresses the save.
        return result;
    }

    public override ValueTask<InterceptionResult<int>> SavingChangesAsync(
        DbContextEventData eventData, InterceptionResult<int> result, CancellationToken cancellationToken = default)
        => ValueTask.FromResult(SavingChanges(eventData, result));
}
