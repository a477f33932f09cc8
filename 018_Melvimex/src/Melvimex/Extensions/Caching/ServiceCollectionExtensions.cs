/*
 * Registers caching for dependency injection, where each scope gets the shared MemoryCache.Default
 * and ICacheProvider resolves to MemoryCacheProvider, which receives that cache through its
 * constructor.
 */
using Melvimex.Caching;

using Microsoft.Extensions.DependencyInjection;

using System.Runtime.Caching;
using Melvimex.Extensions.Caching;

namespace Melvimex.Extensions.Caching;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddCachingServices(this IServiceCollection services)
    {
        services.AddScoped(_ => MemoryCache.Default);
        services.AddScoped<ICacheProvider, MemoryCacheProvider>();

        return services;
    }
}
