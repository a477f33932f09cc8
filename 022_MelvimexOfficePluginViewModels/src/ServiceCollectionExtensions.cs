/*
 * Registers the about dialog view model as transient and the process loader as scoped. A new view
 * model is built on every resolve, so each new dialog reruns the update check and the version
 * fetch.
 */
using Microsoft.Extensions.DependencyInjection;
using Melvimex.OfficePlugin.ViewModels.Services;
using Melvimex.OfficePlugin.ViewModels.ViewModels;

namespace Melvimex.OfficePlugin.ViewModels;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddViewModelsServices(this IServiceCollection services)
    {
        services.AddTransient<AboutDialogViewModel>();
        services.AddScoped<IProcessLoader, ProcessLoader>();

        return services;
    }
}
