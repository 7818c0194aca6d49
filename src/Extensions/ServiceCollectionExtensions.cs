/*
 * Registers the EF Core repository and unit of work for one entity type and context, plus the
 * audit and soft-delete interceptors and the current-user service, all scoped so one instance
 * lives per service scope.
 */
using BELDEREN.Shared.Entities.Interfaces;
using BELDEREN.Shared.Interceptors;
using BELDEREN.EFCore.Repository;
using BELDEREN.EFCore.Repository.Interfaces;
using BELDEREN.EFCore.UnitOfWork;
using BELDEREN.EFCore.UnitOfWork.Interfaces;
using BELDEREN.Shared.Services;
using BELDEREN.Shared.Services.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace BELDEREN.EFCore.Extensions;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddPersistence<TEntity, TKey, TDbContext>(this IServiceCollection services) where TEntity : class, IEntity<TKey> where TKey : IEquatable<TKey> where TDbContext : DbContext
    {
        services.AddScoped<IRepository<TEntity, TKey>, EfRepository<TEntity, TKey, TDbContext>>();
        // Calling this for several entity types registers IUnitOfWork again each time, and
        // resolving a single IUnitOfWork yields the last registration.
        services.AddScoped<IUnitOfWork, EfUnitOfWork<TDbContext>>();
        return services;
    }

    public static IServiceCollection AddInterceptors(this IServiceCollection services)
    {
        services.AddScoped<AuditSaveChangesInterceptor>();
        services.AddScoped<SoftDeleteInterceptor>();
        services.AddScoped<ICurrentUserService, CurrentUserService>();
        return services;
    }
}
