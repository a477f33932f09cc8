/*
 * Sets up logging for the container. It builds a temporary provider from the registrations made so
 * far, reads the system configuration and log path from it, and makes sure the log folder exists.
 * It then adds tagged telemetry properties, a remote logger and a file logger, and registers the
 * logger facades. IOptions<SystemConfiguration> and IPathProvider must be registered before this
 * call, or GetRequiredService throws.
 */
namespace Microsoft.Extensions.DependencyInjection;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.IO;
using Melvimex;
using Melvimex.Configuration;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Extensions.Logging;
using Melvimex.Extensions.Logging.Log4Net;
using Melvimex.Extensions.Logging.MelvimexApi;
using Melvimex.Internal;
using Melvimex.Internal.Utils;

public static class ServiceCollectionLoggingExtensions
{
    public static IServiceCollection AddLoggingServices(
        this IServiceCollection services)
    {
        // This snapshot provider is separate from the final container, so any singleton it creates
        // is not the one the app later resolves.
        var buildSimpleServices = services.BuildServiceProvider();

        var systemConfiguration = buildSimpleServices.GetRequiredService<IOptions<SystemConfiguration>>().Value;

        var pathProvider = buildSimpleServices.GetRequiredService<IPathProvider>();

        var logFilepath = pathProvider.LogFilePath;
        // The folder is created now, before log4net is configured with a file path inside it.
        GeneralUtils.CreateFolderAndCheckPermissions(Path.GetDirectoryName(logFilepath));

        services.Configure<TelemetryScopeProviderOptions>(options =>
            SetTelemetryScopeProviderOptions(options, systemConfiguration));

        services.AddSingleton<ITelemetryScopeProvider, TelemetryScopeProvider>();

        services.AddLogging(logging =>
        {
            // The remote and file loggers read their levels from separate configuration values, so
            // each can be set on its own.
            logging.AddMelvimexApi(options => SetMelvimexApiLoggerProviderOptions(options, systemConfiguration));

            logging.AddLog4Net(options =>
            {
                options.MinimumLogLevel = systemConfiguration.FileLoggingLevel;
                options.LogFilePath = logFilepath;
                options.LogFileKeepPeriod = Melvimex.Common.Resources.LoggingKeepPeriod;
            });
        });

        services.AddScoped<ExceptionLoggingMiddleware>();

        services.AddScoped<Melvimex.Common.Interfaces.ILogger, MelvimexLoggerFacade>();
        services.AddScoped(provider => provider.GetRequiredService<ILoggerFactory>().CreateLogger("Default"));
        // MelvimexLoggerFacade is registered twice, so within one scope ILogger and IAnalytics
        // each resolve to their own instance.
        services.AddScoped<IAnalytics, MelvimexLoggerFacade>();

        return services;
    }

    private static void SetTelemetryScopeProviderOptions(
        TelemetryScopeProviderOptions options,
        SystemConfiguration systemConfiguration)
    {
        options.Properties.Add("InstanceID", systemConfiguration.InstanceId);
        options.Properties.Add("MachineID", systemConfiguration.InstallationId);
        // ApiVersion is a fixed string, while the other properties come from configuration or the
        // running OS.
        options.Properties.Add("ApiVersion", "1.56.52");
        options.Properties.Add("PluginVersion", systemConfiguration.AssemblySemanticVersion);
        options.Properties.Add("OSVersion", Environment.OSVersion.VersionString);
        options.Properties.Add("HostName", systemConfiguration.AddinHostName);
        options.Properties.Add("HostVersion", systemConfiguration.AddinHostVersion);
        options.Properties.Add("HostBitness", systemConfiguration.AddinHostBitness);
    }

    private static void SetMelvimexApiLoggerProviderOptions(MelvimexApiLoggerProviderOptions options, SystemConfiguration systemConfig)
    {
        options.MinimumLogLevel = systemConfig.RemoteLoggingLevel;
    }
}
