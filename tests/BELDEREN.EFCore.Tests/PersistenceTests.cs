/*
 * Integration tests for the notes persistence stack, each run against its own temporary SQLite
 * file. The constructor builds the host, applies migrations and opens one scope, and every
 * repository and unit-of-work lookup comes from that scope. Dispose closes the scope, the host and
 * pooled connections, then deletes the file. Tests seed data through SeedAsync and check staging,
 * audit stamps, soft delete and its filter, reads, paging, bulk operations and ApplyIncludes.
 */
using System.Security.Principal;
using BELDEREN.EFCore.Extensions;
using BELDEREN.EFCore.Repository.Interfaces;
using BELDEREN.EFCore.UnitOfWork.Interfaces;
using Example;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace BELDEREN.EFCore.Tests;

public sealed class PersistenceTests : IDisposable
{
    /// <summary>
    /// xUnit runs each test on a new instance, so a fresh GUID per instance gives each test its own
    /// database file.
    /// </summary>
    private readonly string path = Path.Combine(Path.GetTempPath(), $"notes-{Guid.NewGuid()}.db");
    private readonly IHost host;
    private readonly IServiceScope scope;

    public PersistenceTests()
    {
        var builder = Host.CreateApplicationBuilder();
        NotesDbContext.AddNotes(builder.Services, $"Data Source={path}");
        host = builder.Build();
        host.ApplyMigrations<NotesDbContext>();
        scope = host.Services.CreateScope();
    }

    private IRepository<Note, int> Notes => scope.ServiceProvider.GetRequiredService<IRepository<Note, int>>();

    private Task<int> SaveAsync() => scope.ServiceProvider.GetRequiredService<IUnitOfWork>().SaveChangesAsync();

    private async Task<List<Note>> SeedAsync(params string[] titles)
    {
        // The same objects are returned, so callers see the Id and audit fields set during the
        // save.
        var notes = titles.Select(title => new Note { Title = title }).ToList();
        Notes.AddRange(notes);
        await SaveAsync();
        return notes;
    }

    public void Dispose()
    {
        scope.Dispose();
        host.Dispose();
        // Pooled connections keep the file open, so they are released before File.Delete.
        SqliteConnection.ClearAllPools();
        File.Delete(path);
    }

    [Fact]
    public async Task AddsWaitForTheUnitOfWork()
    {
        Notes.Add(new Note { Title = "a" });
        // The count stays 0 until the save, which reports one entry written.
        Assert.Equal(0, await Notes.CountAsync());
        Assert.Equal(1, await SaveAsync());
        Assert.Equal(1, await Notes.CountAsync());
    }

    [Fact]
    public async Task AuditFieldsAreStampedOnAddAndOnUpdate()
    {
        // CurrentUserService reads this principal, so CreatedBy becomes ann.
        Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("ann"), null);
        var before = DateTime.UtcNow;
        var note = (await SeedAsync("a"))[0];
        Assert.Equal("ann", note.CreatedBy);
        Assert.InRange(note.CreatedAt, before, DateTime.UtcNow);
        Assert.Null(note.UpdatedAt);

        // Update marks the note Modified, so UpdatedAt and UpdatedBy are stamped only now. After
        // the insert, UpdatedAt was still null.
        Notes.Update(note);
        await SaveAsync();
        Assert.Equal("ann", note.UpdatedBy);
        Assert.NotNull(note.UpdatedAt);
    }

    [Fact]
    public async Task DeleteKeepsTheRowMarkedDeleted()
    {
        Notes.Delete((await SeedAsync("a"))[0]);
        await SaveAsync();
        // The deleted row is hidden by the SoftDelete filter, yet it is still present when that
        // filter is ignored by name.
        Assert.Equal(0, await Notes.CountAsync());
        var all = await Notes.GetAllAsync(ignoreQueryFilters: true, nameQueryFilters: "SoftDelete");
        Assert.True(Assert.Single(all).IsDeleted);
    }

    [Fact]
    public async Task IgnoringQueryFiltersWithoutANameShowsDeletedRows()
    {
        Notes.Delete((await SeedAsync("a"))[0]);
        await SaveAsync();
        Assert.Single(await Notes.GetAllAsync(ignoreQueryFilters: true));
    }

    [Fact]
    public async Task Reads()
    {
        var notes = await SeedAsync("a", "b", "bb");
        Assert.Equal("a", (await Notes.GetByIdAsync(notes[0].Id))?.Title);
        // An identity includes function leaves the query as it is.
        Assert.Equal("b", (await Notes.GetByIdIncludeAsync(notes[1].Id, query => query))?.Title);
        Assert.True(await Notes.ExistsAsync(notes[2].Id));
        Assert.False(await Notes.ExistsAsync(-1));
        Assert.Equal(notes[2].Id, (await Notes.FirstOrDefaultAsync(note => note.Title == "bb"))?.Id);
        // b and bb match the prefix, and a does not.
        Assert.Equal(2, (await Notes.WhereAsync(note => note.Title.StartsWith("b"))).Count);
    }

    [Fact]
    public async Task PagesCountAllRowsAndRefusePageZero()
    {
        await SeedAsync("a", "b", "c");
        // Three rows at two per page: page 2 holds only c and no page follows, yet TotalCount is
        // 3.
        var last = await Notes.GetPagedAsync(2, 2, query => query.OrderBy(note => note.Id));
        Assert.Equal(3, last.TotalCount);
        Assert.False(last.HasNextPage);
        Assert.Equal("c", Assert.Single(last.Items).Title);
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => Notes.GetPagedAsync(0, 2, query => query.OrderBy(note => note.Id)));
    }

    [Fact]
    public async Task BulkUpdateAndDeleteRunAtOnce()
    {
        await SeedAsync("a", "b", "c");
        // With an empty entities list, the predicate alone selects b and c, so two rows become x.
        Assert.Equal(2, await Notes.BulkUpdateRangeAsync([], note => note.Title != "a", set => set.SetProperty(note => note.Title, "x")));
        Assert.Equal(2, (await Notes.WhereAsync(note => note.Title == "x")).Count);
        Assert.Equal(1, await Notes.BulkDeleteRangeAsync([], note => note.Title == "a"));
        Assert.Equal(2, await Notes.CountAsync());
    }

    [Fact]
    public void ApplyIncludesPassesNullAppliesInSequenceAndRefusesNullElements()
    {
        var query = new[] { "a", "bb", "ccc" }.AsQueryable();
        Assert.Same(query, query.ApplyIncludes((Func<IQueryable<string>, IQueryable<string>>?)null));
        // Functions apply in order: Where keeps bb and ccc, then Take(1) leaves bb. In reverse
        // order, Take(1) would keep a and Where would then drop it.
        Assert.Equal(["bb"], query.ApplyIncludes([q => q.Where(s => s.Length > 1), q => q.Take(1)]));
        // A null function in the list is refused with ArgumentNullException.
        Assert.Throws<ArgumentNullException>(() => query.ApplyIncludes([q => q, null!]));
    }
}
