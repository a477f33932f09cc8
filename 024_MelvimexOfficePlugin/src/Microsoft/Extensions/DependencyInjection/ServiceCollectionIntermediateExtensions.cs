namespace Microsoft.Extensions.DependencyInjection;

using System;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;

public static class ServiceCollectionIntermediateExtensions
{
    [Obsolete("The AddIntermediateServices can be removed when all the DI is moved to IServiceCollection.")]
    public static IServiceCollection AddIntermediateServices(
        this IServiceCollection services)
    {
        // Both instances are resolved from MelvimexCore when this runs, so they must already be
        // registered there; the container then returns those same objects.
        services.AddSingleton<IAccountStore>(MelvimexCore.Get<IAccountStore>());
        services.AddSingleton<IUIController>(MelvimexCore.Get<IUIController>());
        return services;
    }
}
