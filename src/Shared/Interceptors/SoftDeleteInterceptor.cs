/*
 * Rewrites pending deletions of ISoftDelete entities before each save, synchronous or async.
 * Entities of other types are still deleted normally.
 */
using BELDEREN.Shared.Entities.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace BELDEREN.Shared.Interceptors;

/// <summary>
/// Turns the deletion of an ISoftDelete entity into an update that sets IsDeleted, so the row stays.
/// </summary>
public class SoftDeleteInterceptor : SaveChangesInterceptor
{
    public override InterceptionResult<int> SavingChanges(DbContextEventData eventData, InterceptionResult<int> result)
    {
        // Materialised first, so the loop changes entry states on a fixed list rather than while
        // enumerating the change tracker.
        var deleted = eventData.Context?.ChangeTracker.Entries<ISoftDelete>()
            .Where(entry => entry.State == EntityState.Deleted)
            .ToList() ?? [];
        foreach (var entry in deleted)
        {
            // Marking the entry Modified flags every property, so the UPDATE writes IsDeleted
            // along with the other columns.
            entry.State = EntityState.Modified;
            entry.Entity.IsDeleted = true;
        }
        return result;
    }

    public override ValueTask<InterceptionResult<int>> SavingChangesAsync(
        DbContextEventData eventData, InterceptionResult<int> result, CancellationToken cancellationToken = default)
        => ValueTask.FromResult(SavingChanges(eventData, result));
}
