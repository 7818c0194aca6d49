/*
 * Applies any pending EF Core migrations for the given context type, resolving the context from a
 * temporary service scope that disposes it afterwards.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;

namespace BELDEREN.EFCore.Extensions;

public static class HostExtension
{
    public static void ApplyMigrations<TDbContext>(this IHost app)
        where TDbContext : DbContext
    {
        using var scope = app.Services.CreateScope();
        scope.ServiceProvider.GetRequiredService<TDbContext>()
            .Database.Migrate();
    }
}
