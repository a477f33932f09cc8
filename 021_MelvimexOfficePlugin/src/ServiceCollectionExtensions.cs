/*
 * Registers the plugin's core services: MediatR handlers, Outlook event sources, mail helpers and
 * hosted background services.
 */
using Microsoft.Extensions.DependencyInjection;


using Melvimex.OfficePlugin.Accounts;
using Melvimex.OfficePlugin.CurrentMessage;
using Melvimex.OfficePlugin.Events;
using Melvimex.OfficePlugin.Logging;
using Melvimex.OfficePlugin.Mail;

namespace Melvimex.OfficePlugin
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddOfficePluginCoreServices(this IServiceCollection services)
        {
            // Scanning the assembly that holds SetCurrentMessageCommand registers the handlers in
            // that assembly, including nested Handler classes like those of the bookmark and icon
            // commands.
            services.AddMediatR(configuration => configuration.RegisterServicesFromAssembly(typeof(SetCurrentMessageCommand).Assembly));

            services.AddSingleton<IOutlookItemEvents, OutlookItemEvents>();
            // The scoped interface resolves to the singleton, so every scope shares one
            // OutlookItemEvents instance under both interfaces.
            services.AddScoped<IOutlookItemEventsConnections>(serviceProvider => serviceProvider.GetRequiredService<IOutlookItemEvents>());
            services.AddSingleton<IOutlookAppEvents, OutlookAppEvents>();
            services.AddSingleton<IActiveContextEvents, ActiveContextEvents>();

            services.AddScoped<IMailItemResolver, MailItemResolver>();
            services.AddScoped<IOutlookModeResolver, OutlookModeResolver>();
            services.AddScoped<IOutboxFolderHelper, OutboxFolderHelper>();

            // Hosted services start in registration order, so the telemetry enricher starts last.
            services.AddHostedService<SyncCurrentMessageWithActiveMailItemHostedService>();
            services.AddHostedService<SetupAccountsHostedService>();

            services.AddHostedService<TelemetryOptionsEnricherHostedService>();

            return services;
        }
    }
}
