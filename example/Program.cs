/*
 * Console run that migrates notes.db and saves one note per command-line argument in a single
 * save. It then prints the count and the first page of up to ten notes ordered by Id.
 */
using System.Security.Principal;
using BELDEREN.EFCore.Extensions;
using BELDEREN.EFCore.Repository.Interfaces;
using BELDEREN.EFCore.UnitOfWork.Interfaces;
using Example;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

var builder = Host.CreateApplicationBuilder();
builder.Logging.ClearProviders();
NotesDbContext.AddNotes(builder.Services, "Data Source=notes.db");
using var host = builder.Build();
host.ApplyMigrations<NotesDbContext>();

// The audit interceptor takes CreatedBy from Thread.CurrentPrincipal, so the OS user name is set
// here before saving.
Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity(Environment.UserName), null);
using var scope = host.Services.CreateScope();
var notes = scope.ServiceProvider.GetRequiredService<IRepository<Note, int>>();
foreach (var title in args)
    notes.Add(new Note { Title = title });
await scope.ServiceProvider.GetRequiredService<IUnitOfWork>().SaveChangesAsync();

// Pages start at 1, and TotalCount covers all pages, not just this one.
var page = await notes.GetPagedAsync(1, 10, query => query.OrderBy(note => note.Id));
Console.WriteLine($"{page.TotalCount} notes");
foreach (var note in page.Items)
    Console.WriteLine($"{note.Id} {note.Title} {note.CreatedBy} {note.CreatedAt:u}");
