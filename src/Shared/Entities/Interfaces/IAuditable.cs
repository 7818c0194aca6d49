/*
 * Creation and last-update stamps, filled in by AuditSaveChangesInterceptor on save.
 */
namespace BELDEREN.Shared.Entities.Interfaces;

public interface IAuditable
{
    DateTime CreatedAt { get; set; }
    string? CreatedBy { get; set; }
    DateTime? UpdatedAt { get; set; }
    string? UpdatedBy { get; set; }
}
