/*
 * Supplies the user id written into CreatedBy and UpdatedBy.
 */
namespace BELDEREN.Shared.Services.Interfaces;

public interface ICurrentUserService
{
    string? UserId { get; }
}
