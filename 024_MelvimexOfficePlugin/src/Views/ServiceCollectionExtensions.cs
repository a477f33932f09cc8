using Microsoft.Extensions.DependencyInjection;
using Melvimex.OfficePlugin.Views.Dialogs;

namespace Melvimex.OfficePlugin.Views
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddViewsServices(this IServiceCollection services)
        {
            _ = services.AddSingleton<IDialogService, DialogService>();
            // Transient, like its view model: each About dialog is a new window.
            _ = services.AddTransient<AboutDialog>();

            return services;
        }
    }
}
