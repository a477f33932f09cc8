namespace Melvimex.Extensions.Logging.MelvimexApi;

using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Melvimex.Extensions.Logging.Log4Net;

/// <summary>
/// Extension methods for setting up logging to the backend in an <see cref="ILoggingBuilder" />.
/// </summary>
public static class MelvimexApiLoggingBuilderExtensions
{
    /// <summary>
    /// Adds a logger provider that sends log entries to the backend through
    /// <see cref="Melvimex.Api.IMelvimexApiLoggingClient"/>, which must be registered.
    /// </summary>
    public static ILoggingBuilder AddMelvimexApi(
        this ILoggingBuilder builder,
        Action<MelvimexApiLoggerProviderOptions>? configure)
    {
        builder.Services.Configure<MelvimexApiLoggerProviderOptions>(options =>
        {
            configure?.Invoke(options);
        });
        builder.Services.AddSingleton<ILoggerProvider, MelvimexApiLoggerProvider>();
        builder.Services.TryAddScoped<ISensitiveDataProcessor, SensitiveDataProcessor>();
        return builder;
    }
}
