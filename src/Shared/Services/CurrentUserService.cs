/*
 * The user id is the name of the thread's current principal, or null.
 */
using BELDEREN.Shared.Services.Interfaces;

namespace BELDEREN.Shared.Services;

public class CurrentUserService : ICurrentUserService
{
    public string? UserId => Thread.CurrentPrincipal?.Identity?.Name;
}
