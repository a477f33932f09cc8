namespace Microsoft.Extensions.DependencyInjection;

using Microsoft.Extensions.Logging;
using Melvimex.Extensions.Logging.Log4Net;

/// <summary>
/// Extension methods for setting up logging in an <see cref="ILoggerFactory" />.
/// </summary>
public static class LoggingBuilderExtensions
{
    /// <summary>
    /// Adds a log4net file logger provider.
    /// </summary>
    /// <param name="builder">The extension method argument.</param>
    /// <param name="configure">The optional action to configure <see cref="Log4NetLoggerProviderOptions" />.</param>
    public static ILoggingBuilder AddLog4Net(
        this ILoggingBuilder builder,
        Action<Log4NetLoggerProviderOptions>? configure)
    {
        // A null configure leaves every option at its default, and the provider constructor then
        // throws because LogFilePath stays blank.
        builder.Services.Configure<Log4NetLoggerProviderOptions>(options =>
        {
            configure?.Invoke(options);
        });
        // Provider and queue are singletons, so all loggers write through one background thread.
        builder.Services.AddSingleton<ILoggerProvider, Log4NetLoggerProvider>();
        builder.Services.AddSingleton<ILog4NetLoggingQueue, Log4NetLoggingQueue>();
        builder.Services.AddScoped<ISensitiveDataProcessor, SensitiveDataProcessor>();
        builder.Services.AddScoped<IMessageFormatter, MessageFormatter>();
        // The cleaner runs its first pass at host start and then once a day.
        builder.Services
            .AddHostedService<Log4NetLogFileCleanerHostedService>();
        return builder;
    }
}
