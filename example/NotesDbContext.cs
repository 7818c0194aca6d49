/*
 * EF Core context for notes. It hides soft-deleted notes from queries and registers itself with
 * SQLite, both save interceptors and the generic persistence services.
 */
using BELDEREN.EFCore.Extensions;
using BELDEREN.Shared.Interceptors;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace Example;

public class NotesDbContext(DbContextOptions<NotesDbContext> options) : DbContext(options)
{
    public DbSet<Note> Notes => Set<Note>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // The filter is named so that callers can switch off this one filter. The tests pass this
        // name with ignoreQueryFilters to see deleted rows.
        modelBuilder.Entity<Note>().HasQueryFilter("SoftDelete", note => !note.IsDeleted);
    }

    public static IServiceCollection AddNotes(IServiceCollection services, string connectionString)
    {
        return services
            .AddInterceptors()
            .AddDbContext<NotesDbContext>((provider, options) => options
                .UseSqlite(connectionString)
                .AddInterceptors(
                    provider.GetRequiredService<SoftDeleteInterceptor>(),
                    provider.GetRequiredService<AuditSaveChangesInterceptor>()))
            .AddPersistence<Note, int, NotesDbContext>();
    }
}
