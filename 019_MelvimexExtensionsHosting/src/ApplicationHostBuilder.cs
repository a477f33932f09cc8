/*
 * Collects callbacks into five lists and replays them when Build runs. Configuration and services
 * callbacks are handed to the generic HostBuilder, which calls them while it builds. Middleware
 * and application callbacks run afterwards, against a fresh ApplicationBuilder and the built
 * service provider. Initialization callbacks get a logger from PreApplicationHostLogger, because
 * no service provider exists yet at that point. The result pairs the host with the pipeline and is
 * not started.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Melvimex.Extensions.Logging;

namespace Melvimex.Extensions.Hosting
{
    /// <summary>
    /// Builds the <see cref="IApplicationHost"/> in steps: configuration, application initialization (once the
    /// configuration is read, before any service exists), services, middleware and, on the built services,
    /// application configuration. Steps of one kind run in the order they were added.
    /// </summary>
    public class ApplicationHostBuilder
    {
        /// <summary>
        /// Each list keeps callbacks in the order they were added, and Build reads the lists as
        /// they are when it is called, so callbacks added after a Build do not affect that host.
        /// </summary>
        private readonly List<Action<IConfigurationBuilder>> _configureConfiguration = new List<Action<IConfigurationBuilder>>();
        private readonly List<Action<ILogger, IConfiguration>> _initializeApplication = new List<Action<ILogger, IConfiguration>>();
        private readonly List<Action<IServiceCollection, IConfiguration>> _configureServices = new List<Action<IServiceCollection, IConfiguration>>();
        private readonly List<Action<ApplicationBuilder>> _configureMiddleware = new List<Action<ApplicationBuilder>>();
        private readonly List<Action<IServiceProvider, IConfiguration>> _configureApplication = new List<Action<IServiceProvider, IConfiguration>>();

        public ApplicationHostBuilder ConfigureConfiguration(Action<IConfigurationBuilder> configure)
        {
            // A null callback is refused here, so Build can invoke every entry without checking
            // it; returning this allows calls to be chained.
            _configureConfiguration.Add(configure ?? throw new ArgumentNullException(nameof(configure)));
            return this;
        }

        public ApplicationHostBuilder InitializeApplication(Action<ILogger, IConfiguration> initialize)
        {
            _initializeApplication.Add(initialize ?? throw new ArgumentNullException(nameof(initialize)));
            return this;
        }

        public ApplicationHostBuilder ConfigureServices(Action<IServiceCollection, IConfiguration> configure)
        {
            _configureServices.Add(configure ?? throw new ArgumentNullException(nameof(configure)));
            return this;
        }

        public ApplicationHostBuilder ConfigureMiddleware(Action<ApplicationBuilder> configure)
        {
            _configureMiddleware.Add(configure ?? throw new ArgumentNullException(nameof(configure)));
            return this;
        }

        public ApplicationHostBuilder ConfigureApplication(Action<IServiceProvider, IConfiguration> configure)
        {
            _configureApplication.Add(configure ?? throw new ArgumentNullException(nameof(configure)));
            return this;
        }

        public IApplicationHost Build()
        {
            // The logger is created before the host exists, so initialization callbacks can log
            // even though the host's own logging is not built yet.
            var logger = PreApplicationHostLogger.Instance<ApplicationHostBuilder>();

            var host = new HostBuilder()
                .ConfigureAppConfiguration((_, builder) =>
                {
                    foreach (var configure in _configureConfiguration)
                    {
                        configure(builder);
                    }
                })
                .ConfigureServices((context, services) =>
                {
                    // These callbacks run at the start of the host's services step, after its
                    // configuration is built, so each one sees the final configuration and runs
                    // before any services callback registered here.
                    foreach (var initialize in _initializeApplication)
                    {
                        initialize(logger, context.Configuration);
                    }

                    foreach (var configure in _configureServices)
                    {
                        configure(services, context.Configuration);
                    }
                })
                .Build();

            // Middleware steps receive only the ApplicationBuilder and run after the host is
            // built, so they can shape the pipeline but cannot register services.
            var app = new ApplicationBuilder();
            foreach (var configure in _configureMiddleware)
            {
                configure(app);
            }

            // Application steps receive the built provider, so they can resolve services; the
            // configuration is taken from that same provider.
            var configuration = host.Services.GetRequiredService<IConfiguration>();
            foreach (var configure in _configureApplication)
            {
                configure(host.Services, configuration);
            }

            return new ApplicationHost(host, app);
        }
    }
}
