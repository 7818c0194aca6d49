/*
 * Deletion flag that SoftDeleteInterceptor sets in place of removing the row.
 */
namespace BELDEREN.Shared.Entities.Interfaces;

public interface ISoftDelete
{
    bool IsDeleted { get; set; }
}
