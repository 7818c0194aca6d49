/*
 * Single commit point for changes staged through repositories.
 */
namespace BELDEREN.EFCore.UnitOfWork.Interfaces;

public interface IUnitOfWork
{
    Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}
