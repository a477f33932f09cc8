/*
 * Registers the add-in's services on an IServiceCollection and supplies two bridge types that
 * connect it to an older container. AddMelvimexServices registers the add-in module and then each
 * feature group in a fixed order, logging every step through a logger that exists before the host
 * does. Partway through, it builds a provider from everything registered so far and passes it to
 * the caller's legacyBuilder callback. Services from AddServicesBeforeLegacyBuilder are therefore
 * visible to that code, and those added later are not. ApplicationHostFacade falls back to
 * MelvimexCore's type container for lookups, and MediaterFacade gives blocking access to a
 * mediator set at startup.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using OpenTelemetry.Metrics;
using Melvimex;
using Melvimex.Accounts;
using Melvimex.Api;
using Melvimex.Collections;
using Melvimex.Communication;
using Melvimex.Configuration;
using Melvimex.Core;
using Melvimex.Core.FileSystem.Service;
using Melvimex.Core.FileSystem.Service.Contracts;
using Melvimex.Core.Http.Middleware;
using Melvimex.Core.Http.Middleware.Contracts;
using Melvimex.Core.Http.Service;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Core.Message.Builder;
using Melvimex.Core.Message.Builder.Contracts;
using Melvimex.Core.Message.Processor;
using Melvimex.Core.Message.Processor.Contracts;
using Melvimex.Core.Message.Provider.Contracts;
using Melvimex.Core.Metrics;
using Melvimex.Extensions.Analytics.Snowplow;
using Melvimex.Extensions.Caching;
using Melvimex.Extensions.Logging;
using Melvimex.Extensions.Validation.Libphonenumber;
using Melvimex.Internal;
using Melvimex.Internal.Account.Service;
using Melvimex.Internal.Models;
using Melvimex.Internal.Utils;
using Melvimex.Localization;
using Melvimex.Mail;
using Melvimex.Messages;
using Melvimex.Office.Interop;
using Melvimex.Office.Interop.Messages;
using Melvimex.Presentation.Component;
using Melvimex.Presentation.Dialog;
using Melvimex.Rules;
using Melvimex.Sign.Analytics.Logger;
using Melvimex.Sign.Analytics.Logger.Contracts;
using Melvimex.Sign.Document.Builder;
using Melvimex.Sign.Document.Builder.Contracts;
using Melvimex.Sign.Document.Controller;
using Melvimex.Sign.Document.Controller.Contracts;
using Melvimex.Sign.Document.Factory;
using Melvimex.Sign.Document.Factory.Contracts;
using Melvimex.Sign.Document.Processor;
using Melvimex.Sign.Document.Provider;
using Melvimex.Sign.Document.Service;
using Melvimex.Sign.Document.Service.Contracts;
using Melvimex.Sign.Message.Builder;
using Melvimex.Sign.Message.Builder.Contracts;
using Melvimex.Sign.Message.Finder;
using Melvimex.Sign.Message.Processor;
using Melvimex.Sign.Message.Reader;
using Melvimex.Sign.Message.Service;
using Melvimex.Sign.Message.Service.Contracts;
using Melvimex.Sign.Presentation.Factory;
using Melvimex.Sign.Presentation.Factory.Contracts;
using Melvimex.Sign.Presentation.Processor;
using Melvimex.Sign.Presentation.Processor.Contracts;
using Melvimex.Sign.Session.Factory;
using Melvimex.Sign.Session.Factory.Contracts;
using Melvimex.Sign.Session.Manager;
using Melvimex.Sign.Session.Manager.Contracts;
using Melvimex.Sign.Session.Provider;
using Melvimex.Sign.Session.Provider.Contracts;
using Melvimex.Sign.Session.Subscriber;
using Melvimex.Windows.Threading;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Extensions.Configuration;
using Melvimex.Extensions.Configuration.Remote;
using Melvimex.OfficePlugin;
using Melvimex.OfficePlugin.Addin;
using Melvimex.OfficePlugin.Controllers;
using Melvimex.OfficePlugin.Controllers.OutlookControllerOperations;
using Melvimex.OfficePlugin.Controllers.OutlookUtils;
using Melvimex.OfficePlugin.Labels;
using Melvimex.OfficePlugin.Legacy;
using Melvimex.OfficePlugin.Metrics;
using Melvimex.OfficePlugin.Utils;
using Melvimex.OfficePlugin.ViewModels;
using Melvimex.OfficePlugin.Views;
using Melvimex.Legacy;

#pragma warning disable IDE0008 // Use explicit type
#pragma warning disable IDE0011 // Add braces
#pragma warning disable IDE0060 // Remove unused parameter

namespace Melvimex.OfficePlugin
{
    /// <summary>
    /// Process-wide access point to a MediatR mediator, reached only through Instance because the
    /// constructor is private. SetMediator must run before either Send overload is called. Until
    /// then _mediator is null and Send throws a NullReferenceException.
    /// </summary>
    [Obsolete("Temporary helper class to be able to do CQRS using MediatR.")]
    internal class MediaterFacade
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safety mode creates the instance once, on first
        /// access, even if several threads read Instance at the same time.
        /// </summary>
        private static readonly Lazy<MediaterFacade> _lazy = new Lazy<MediaterFacade>(() => new MediaterFacade());

        public static MediaterFacade Instance { get { return _lazy.Value; } }

        // cqrs.
        private MediatR.IMediator _mediator;

        private MediaterFacade()
        {
        }

        /// <summary>
        /// Blocks the calling thread until the mediator's task finishes and returns its response.
        /// GetAwaiter().GetResult() rethrows the handler's original exception rather than wrapping
        /// it in an AggregateException.
        /// </summary>
        public TResponse Send<TResponse>(MediatR.IRequest<TResponse> request)
        {
            return _mediator.Send(request).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Same blocking dispatch for requests that have no response value. A failure from the
        /// handler propagates to the caller unwrapped.
        /// </summary>
        public void Send(MediatR.IRequest request)
        {
            _mediator.Send(request).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Replaces the mediator used by every later Send on the shared instance. Calling it again
        /// swaps the mediator for all callers.
        /// </summary>
        public void SetMediator(MediatR.IMediator mediator)
        {
            _mediator = mediator;
        }
	}

	/// <summary>
	/// Wraps an application host and forwards its lifecycle calls unchanged. Service lookups go
	/// through ServiceProviderWrapper, so a type missing from the host's container can still be
	/// resolved from MelvimexCore's type container. The wrapped host must also implement IHost,
	/// because Services and StopAsync cast it. Otherwise they throw an InvalidCastException.
	/// </summary>
	[Obsolete("The ApplicationHostFacade can be removed when all the DI is moved to IServiceCollection.")]
	internal class ApplicationHostFacade : Melvimex.Extensions.Hosting.IApplicationHost
	{
		#region Private fields

		private readonly Melvimex.Extensions.Hosting.IApplicationHost _applicationHost;

		#endregion

		#region Constructors and destructor

		public ApplicationHostFacade(
			Melvimex.Extensions.Hosting.IApplicationHost applicationHost
		)
		{
			_applicationHost = applicationHost;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Returns a new wrapper on every read, but each wrapper delegates to the same underlying
		/// provider, so callers see the same registrations.
		/// </summary>
		public System.IServiceProvider Services => new ServiceProviderWrapper(((IHost)_applicationHost).Services);
		public Melvimex.Extensions.Hosting.ApplicationBuilder App => _applicationHost.App;

		#endregion

		#region Public methods

		public void Dispose()
		{
			_applicationHost.Dispose();
		}

		public void Start()
		{
			_applicationHost.Start();
		}

		public async Task StartAsync(System.Threading.CancellationToken cancellationToken = default)
		{
			await _applicationHost.StartAsync(cancellationToken);
		}

		public async Task StopAsync(System.Threading.CancellationToken cancellationToken = default)
		{
			// Stopping goes through the IHost interface, while StartAsync uses the Melvimex host
			// interface directly.
			await ((IHost)_applicationHost).StopAsync(cancellationToken);
		}

        #endregion

        #region Inner Classes

        /// <summary>
        /// Two-level lookup that asks the DI provider first and the legacy type container second.
        /// </summary>
        private class ServiceProviderWrapper : System.IServiceProvider
        {
            private readonly System.IServiceProvider _serviceProvider;

            public ServiceProviderWrapper(System.IServiceProvider serviceProvider)
            {
                _serviceProvider = serviceProvider;
            }

            public object GetService(Type serviceType)
            {
                var service = _serviceProvider.GetService(serviceType);

                // A null result means the DI container has no registration, or its factory
                // returned null. Either way the type container is asked, and its result, possibly
                // null, is returned as is.
                if (service is null)
                {
                    return MelvimexCore.GetFromTypeContainer(serviceType);
                }

                return service;
            }
        }
        #endregion
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Adds the required Melvimex service registrations to the service collection.
        /// </summary>
        public static IServiceCollection AddMelvimexServices(
            this IServiceCollection services,
            Melvimex.OfficePlugin.Addin.IAddinModule addinModule,
            Action<System.IServiceProvider> legacyBuilder
        )
        {
            // The host and its logging pipeline do not exist yet, so progress is reported through
            // this standalone logger.
            var preApplicationHostLogger = PreApplicationHostLogger.Instance<AddinModule>();
            preApplicationHostLogger.LogInformation("Start add melvimex services.");

            // The module is registered as a singleton under its own type, and the scoped factory
            // below exposes the same object as ADXAddinModule. Because the factory uses "as", it
            // yields null if the module is not an ADXAddinModule.
            _ = services.AddSingleton(addinModule);
            _ = services.AddScoped((serviceProvider) =>
            {
                return serviceProvider.GetRequiredService<Melvimex.OfficePlugin.Addin.IAddinModule>() as AddinExpress.MSO.ADXAddinModule;
            });

            preApplicationHostLogger.LogDebug("Added AddinModule.");

            //Configuration.
            _ = services.AddSystemConfiguration();

            preApplicationHostLogger.LogDebug("Added SystemConfiguration.");

            // Remote configuration is added right after the system configuration. Later groups
            // such as AddMetricsServices read SystemConfiguration through IOptionsMonitor when
            // they resolve.
            _ = services.AddRemoteConfiguration();

            preApplicationHostLogger.LogDebug("Added RemoteConfiguration.");

            // ApplicationState.
            _ = services.AddApplicationState();

            preApplicationHostLogger.LogDebug("Added ApplicationState.");

            // Melvimex.
            _ = services.AddMelvimexServices();

            preApplicationHostLogger.LogDebug("Added MelvimexServices.");
            //Melvimex.Caching.
            _ = services.AddCachingServices();

            preApplicationHostLogger.LogDebug("Added CachingServices.");

            //Logging.
            _ = services.AddLoggingServices();

            preApplicationHostLogger.LogDebug("Added LoggingServices.");

            // Events.
            _ = services.AddThreadingServices();

            preApplicationHostLogger.LogDebug("Added ThreadingServices.");
            //analytics
            _ = services.AddAnalyticsServices();

            preApplicationHostLogger.LogDebug("Added AnalyticsServices.");

            //localization.
            _ = services.AddLocalizationServices();

            preApplicationHostLogger.LogDebug("Added LocalizationServices.");

            //Communication.
            _ = services.AddCommunicationServices();

            preApplicationHostLogger.LogDebug("Added CommunicationServices.");

            _ = services.AddInternalServices();

            preApplicationHostLogger.LogDebug("Added InternalServices.");

            _ = services.AddCoreServices();

            preApplicationHostLogger.LogDebug("Added CoreServices.");

            _ = services.AddRulesServices();
            // When an earlier registration of the same service type exists, single-service
            // resolution returns the last one added. This line therefore takes precedence over any
            // IHighlyConfidentialDomainsRules registered by AddRulesServices.
            _ = services.AddSingleton<IHighlyConfidentialDomainsRules, HighlyConfidentialDomainsRules>();

            preApplicationHostLogger.LogDebug("Added RulesServices.");

            // Office interop.
            _ = services.AddMelvimexOfficeInteropServices(addinModule.OutlookApp);

            preApplicationHostLogger.LogDebug("Added MelvimexOfficeInteropServices.");

            // Minenia core.
            _ = services.AddOfficePluginCoreServices();

            preApplicationHostLogger.LogDebug("Added OfficePluginCoreServices.");

            //Views. Should be after core.
            _ = services.AddViewsServices();

            preApplicationHostLogger.LogDebug("Added ViewsServices.");
            //ViewModels.
            _ = services.AddViewModelsServices();

            preApplicationHostLogger.LogDebug("Added ViewModelsServices.");
            //Phone validation.
            _ = services.AddPhoneValidationServices();

            preApplicationHostLogger.LogDebug("Added PhoneValidationServices.");

            // Add the implementations for the facades.
            _ = services.AddFacades();

            preApplicationHostLogger.LogDebug("Added Facades.");

            //Services that need to be added before legacy builder.
            _ = services.AddServicesBeforeLegacyBuilder();

            // The provider passed to legacyBuilder contains only what is registered up to this
            // point. That is why AddServicesBeforeLegacyBuilder must run first.
            preApplicationHostLogger.LogDebug("Added ServicesBeforeLegacyBuilder.");

            // Build the legacy service provider.
            legacyBuilder(services.BuildServiceProvider());

            // That provider is a separate container built with BuildServiceProvider. Singletons it
            // creates are distinct from those the final host creates, and registrations added
            // below cannot be resolved from it.
            preApplicationHostLogger.LogDebug("Added legacyBuilder.");

            _ = services.AddIntermediateServices();

            preApplicationHostLogger.LogDebug("Added IntermediateServices.");

            // Metrics are registered after the legacy build, so the legacy provider has no
            // IOutlookEventMetrics or StringMetricsExporter.
            _ = services.AddMetricsServices();

            preApplicationHostLogger.LogDebug("Added MetricsServices.");

            //Services that need to be added after legacy builder.
            _ = services.AddServicesAfterLegacyBuilder();

            preApplicationHostLogger.LogDebug("Added ServicesAfterLegacyBuilder.");

            preApplicationHostLogger.LogInformation("Add melvimex services complete.");
            return services;
        }

        /// <summary>
        /// Registers the account-mode resolver, the HTTP stack, the API client services, persistent
        /// storage and the account fragment provider. Legacy code built from the intermediate
        /// provider needs these.
        /// </summary>
        public static IServiceCollection AddServicesBeforeLegacyBuilder(this IServiceCollection services)
        {
            _ = services.AddSingleton<IAccountModeResolver, Melvimex.OfficePlugin.Controllers.OutlookUtils.AccountModeResolver>();

            // HttpMiddlewareManager
            _ = services.AddSingleton<IHttpMiddlewareManager, HttpMiddlewareManager>();

            // Transient, so each time the HTTP client factory builds a handler pipeline it gets a
            // fresh primary handler. With AllowAutoRedirect off, 3xx responses are returned to the
            // caller instead of being followed.
            _ = services.AddTransient(_ => new System.Net.Http.WebRequestHandler
            {
                AllowPipelining = true,
                AllowAutoRedirect = false,
            });

            // A single tracker instance is shared by every HostStatusTrackingHandler. Both named
            // clients below therefore report into the same status.
            _ = services.AddSingleton<Melvimex.Communication.IHostStatusTracker>(_ => new Melvimex.Communication.HostStatusTracker());
            // Delegating handlers added with AddHttpMessageHandler are resolved per pipeline, so
            // they are registered as transient.
            _ = services.AddTransient<Melvimex.Communication.HostStatusTrackingHandler>();
            _ = services.AddTransient<Melvimex.Communication.ApiGen.ApiLoggingHandler>();

            // Requests pass through HostStatusTrackingHandler first, then ApiLoggingHandler, then
            // the WebRequestHandler. The first handler added is the outermost.
            _ = services.AddHttpClient("melvimex-api-client", options =>
                    {
                        // One day effectively disables HttpClient's default 100-second timeout, so
                        // long calls are limited by cancellation tokens or the server rather than
                        // by the client.
                        options.Timeout = TimeSpan.FromDays(1);
                    })
                    .ConfigurePrimaryHttpMessageHandler(serviceProvider => serviceProvider.GetRequiredService<System.Net.Http.WebRequestHandler>())
                    .SetHandlerLifetime(TimeSpan.FromMinutes(2))
                    .AddHttpMessageHandler<Melvimex.Communication.HostStatusTrackingHandler>()
                    .AddHttpMessageHandler<Melvimex.Communication.ApiGen.ApiLoggingHandler>();

            // Uses the same primary handler and status tracking as the API client, but without the
            // logging handler. It also keeps the factory's default handler lifetime instead of
            // setting one.
            _ = services.AddHttpClient("sign-api-client", options =>
                    {
                        options.Timeout = TimeSpan.FromDays(1);
                    })
                    .ConfigurePrimaryHttpMessageHandler(serviceProvider => serviceProvider.GetRequiredService<System.Net.Http.WebRequestHandler>())
                    .AddHttpMessageHandler<Melvimex.Communication.HostStatusTrackingHandler>();

            // API client factory, API service and logging client are transient, so each resolution
            // gets a new instance built on the named clients registered above.
            _ = services.AddTransient<IApiClientFactory, Melvimex.Communication.MelvimexApiFactory>();

            _ = services.AddTransient<IApiService, Melvimex.Core.Http.Service.ApiService>();

            _ = services.AddTransient<IMelvimexApiLoggingClient, Melvimex.Core.Http.Service.MelvimexApiLoggingClient>();

            // Create local folder for persistent data
            _ = services.AddSingleton<IPersistentData>(_ =>
            {
                // The singleton is created on first resolution within a given provider. Initialize
                // runs once per created instance, before any consumer receives it.
                var persistentData = new MelvimexPersistentData(Melvimex.PathProvider.PersistentData);
                persistentData.Initialize();
                return persistentData;
            });
            // Scoped, so one fragment provider is shared within a scope and each new scope gets
            // its own.
            _ = services.AddScoped<IAccountFragmentProvider, Melvimex.Core.Account.Provider.AccountFragmentProvider>();

            return services;
        }

        /// <summary>
        /// Metrics exist only when SystemConfiguration.EnableMetricsCollection is true when the
        /// services are first resolved. Both factories read CurrentValue once, and the singleton
        /// result is cached, so later configuration changes have no effect. For example, with the
        /// flag false the exporter factory returns null, the metrics factory then returns null, and
        /// consumers of IOutlookEventMetrics receive null.
        /// </summary>
        private static IServiceCollection AddMetricsServices(this IServiceCollection services)
        {
            // Registered under the concrete StringMetricsExporter type. The factory is allowed to
            // produce null when collection is disabled.
            _ = services.AddSingleton(serviceProvider =>
            {
                var systemConfigurationOptions = serviceProvider.GetRequiredService<IOptionsMonitor<SystemConfiguration>>();
                var enableMetricsCollection = systemConfigurationOptions.CurrentValue.EnableMetricsCollection;

                return enableMetricsCollection ? new StringMetricsExporter() : null;
            });

            _ = services.AddSingleton<IOutlookEventMetrics>(serviceProvider =>
            {
                var systemConfigurationOptions = serviceProvider.GetRequiredService<IOptionsMonitor<SystemConfiguration>>();
                var enableMetricsCollection = systemConfigurationOptions.CurrentValue.EnableMetricsCollection;

                // GetService rather than GetRequiredService, so a null exporter from the factory
                // above is tolerated here instead of throwing.
                var stringMetricsExporter = serviceProvider.GetService<StringMetricsExporter>();

                if (stringMetricsExporter is not null && enableMetricsCollection)
                {
                    // Only instruments created on the meter named here are collected. Each
                    // collection pass is pushed to the string exporter through the exporting
                    // reader.
                    var builder = OpenTelemetry.Sdk.CreateMeterProviderBuilder()
                        .AddMeter("Melvimex.OfficePlugin.Addin.Events")
                        .AddReader(new OpenTelemetry.Metrics.BaseExportingMetricReader(stringMetricsExporter));

                    var meterProvider = builder.Build();

                    // The built meter provider is handed to OutlookEventMetrics, together with the
                    // exporter, so that object holds both for as long as the singleton lives.
                    return new OutlookEventMetrics(meterProvider, stringMetricsExporter, enableMetricsCollection);
                }

                // Reached when collection is disabled or the exporter could not be obtained. It
                // leaves IOutlookEventMetrics resolving to null.
                return null;
            });

            return services;
        }

        #region CLASS FACADES.

        /// <summary>
        /// Every facade is scoped, so services within one scope share a single facade instance per
        /// interface. The list is registered before the legacy build, so legacy code can resolve
        /// these facades.
        /// </summary>
        private static IServiceCollection AddFacades(this IServiceCollection services)
        {
            _ = services.AddScoped<ICurrentMessageOperationsFacade, CurrentMessageOperationsFacade>();
            _ = services.AddScoped<IAttachmentOperationsFacade, AttachmentOperationsFacade>();
            _ = services.AddScoped<IExplorerOperationsFacade, ExplorerOperationsFacade>();
            _ = services.AddScoped<IRecipientOperationsFacade, RecipientOperationsFacade>();
            _ = services.AddScoped<IMailDecryptionOperationsFacade, MailDecryptionOperationsFacade>();
            _ = services.AddScoped<IMailItemOperationsFacade, MailItemOperationsFacade>();
            _ = services.AddScoped<IOutlookRibbonControllerFacade, OutlookRibbonControllerFacade>();
            _ = services.AddScoped<IOutlookEmailAddressUtilsFacade, OutlookEmailAddressUtilsFacade>();
            _ = services.AddScoped<IOutlookControllerFacade, OutlookControllerFacade>();
            _ = services.AddScoped<IAccountUtilsFacade, AccountUtilsFacade>();
            _ = services.AddScoped<IEmailAddressUtilsFacade, EmailAddressUtilsFacade>();
            _ = services.AddScoped<IMelvimexIncomingConversationFacade, MelvimexIncomingConversationFacade>();
            _ = services.AddScoped<ICompletionAwareAccountSetupServiceFacade, CompletionAwareAccountSetupServiceFacade>();
            _ = services.AddScoped<ILegacyMelvimexMessageFactory, LegacyMelvimexMessageFactory>();
            _ = services.AddScoped<IPluginCallerFacade, PluginCallerFacade>();
            _ = services.AddScoped<IMelvimexDraftMessageValidator, MelvimexDraftMessageValidatorFacade>();
            _ = services.AddScoped<IAutoSignInManagerFacade, AutoSignInManagerFacade>();
            _ = services.AddScoped<IGeneralUtilsFacade, GeneralUtilsFacade>();
            _ = services.AddScoped<IApiClientFactoryFacade, ApiClientFactoryFacade>();
            return services;
        }
        #endregion

        /// <summary>
        /// Registrations here are added after legacyBuilder has received its provider. They are
        /// resolvable only from providers built later, such as the final host's.
        /// </summary>
        private static IServiceCollection AddServicesAfterLegacyBuilder(this IServiceCollection services)
        {
            // The account repository and active-account provider are scoped, while the inspector
            // session manager and provider are singletons shared across the whole application.
            _ = services.AddScoped<Melvimex.Accounts.IAccountRepository, Melvimex.Accounts.AccountRepository>();

            // Inspector sessions and mail-item events (interop)
            _ = services.AddSingleton<Melvimex.Interop.Manager.Contracts.IInspectorSessionManager, Melvimex.Interop.Manager.InspectorSessionManager>();
            _ = services.AddSingleton<Melvimex.Interop.Provider.Contracts.IInspectorSessionProvider, Melvimex.Interop.Provider.InspectorSessionProvider>();
            _ = services.AddScoped<Melvimex.Interop.Provider.Contracts.ISmtpAddressProvider, Melvimex.Interop.Provider.SmtpAddressProvider>();
            // Built through a factory, so one throttler for MailItemEventArgs is shared by every
            // consumer resolved from the same provider.
            _ = services.AddSingleton<Melvimex.Common.Throttler.Contracts.IEventThrottler<Melvimex.Interop.Publisher.MailItemEventArgs>>(_ => new Melvimex.Common.Throttler.EventThrottler<Melvimex.Interop.Publisher.MailItemEventArgs>());
            // Registered under its concrete type, so consumers must request MailItemEventPublisher
            // itself rather than an interface.
            _ = services.AddSingleton<Melvimex.Interop.Publisher.MailItemEventPublisher>();
            _ = services.AddScoped<Melvimex.Core.Account.Provider.Contracts.IActiveAccountProvider, Melvimex.Core.Account.Provider.ActiveAccountProvider>();

            // Session Provider
            _ = services.AddSingleton<ISignSessionProvider, SignSessionProvider>();

            // Message ProviderProcessors
            _ = services.AddScoped<IMelvimexNestDocumentsProvider, MelvimexNestDocumentsProvider>();

            //Presentation
            _ = services.AddScoped<ISignOverviewDialogProvider, SignOverviewDialogProvider>();

            // The signing-order processor is registered under the Core processor contract, while
            // its provider uses the Sign contract imported above.
            _ = services.AddScoped<Melvimex.Core.Message.Processor.Contracts.ISigningOrderProcessor, SigningOrderProcessor>();
            _ = services.AddScoped<ISigningOrderProvider, SigningOrderProvider>();

            // Document Controller
            _ = services.AddScoped<UploadController>();
            // These controllers have no interface registration and are resolved by class. Only
            // GetController and PrepareController are also available through interfaces.
            _ = services.AddScoped<DownloadController>();
            _ = services.AddScoped<DeleteController>();
            _ = services.AddScoped<SelectFileController>();
            _ = services.AddScoped<SaveFileController>();
            _ = services.AddScoped<IGetController, GetController>();
            _ = services.AddScoped<IPrepareController, PrepareController>();

            // Session Manager
            _ = services.AddSingleton<ISignSessionManager, SignSessionManager>();

            // Document Service
            _ = services.AddScoped<IDocumentUploadService, DocumentUploadService>();
            // Each document operation (upload, download, grant-token retrieval, removal,
            // preparation, retrieval) is a separate scoped service, so one instance is created per
            // scope on request.
            _ = services.AddScoped<IDocumentDownloadService, DocumentDownloadService>();
            _ = services.AddScoped<IDownloadGrantTokenRetrievalService, DownloadGrantTokenRetrievalService>();
            _ = services.AddScoped<IDocumentRemovalService, DocumentRemovalService>();
            _ = services.AddScoped<IDocumentPreparationService, DocumentPreparationService>();
            _ = services.AddScoped<IDocumentRetrievalService, DocumentRetrievalService>();

            // Message Service
            _ = services.AddScoped<IEmbeddedCardRetrievalService, EmbeddedCardRetrievalService>();
            _ = services.AddScoped<ISigningOrderService, SigningOrderService>();

            // Document Factory
            _ = services.AddScoped<IDocumentFactory, DocumentFactory>();

            // View Model Factory
            _ = services.AddScoped<IRecipientViewModelFactory, RecipientViewModelFactory>();
            // The view-model, session and dialog factories are scoped. Their products are
            // therefore created against the services of the current scope.
            _ = services.AddScoped<IDocumentViewModelFactory, DocumentViewModelFactory>();
            _ = services.AddScoped<ISignSessionFactory, SignSessionFactory>();
            _ = services.AddScoped<IDialogFactory, Melvimex.Sign.Presentation.Factory.DialogFactory>();

            // Events
            _ = services.AddSingleton<IMelvimexDraftMessageEventPublisher, MelvimexDraftMessageEventPublisher>();
            // The draft-message publisher and the MailItemEventSubscriber are singletons, so each
            // lives for the whole application within the provider that created it.
            _ = services.AddSingleton<MailItemEventSubscriber>();

            // Processors
            _ = services.AddSingleton<IMelvimexMessageBodyPreProcessor, MelvimexMessageBodyPreProcessor>();
            _ = services.AddSingleton<IMelvimexMessagePreSendProcessor, MelvimexMessagePreSendProcessor>();
            _ = services.AddSingleton<IConversationPreRenderProcessor, ConversationPreRenderProcessor>();
            // The body, pre-send and pre-render processors are singletons. The card, bodies,
            // attachment and received-message processors are scoped and registered by concrete
            // type, and only WebMessageProcessor is also reachable through an interface.
            _ = services.AddScoped<MelvimexMessageEmbeddedCardProcessor>();
            _ = services.AddScoped<MessageBodiesPreRenderProcessor>();
            _ = services.AddScoped<MelvimexMessageAttachmentProcessor>();
            _ = services.AddScoped<IWebMessageProcessor, WebMessageProcessor>();
            _ = services.AddScoped<MessageReceivedProcessor>();

            // Sign services.
            _ = services.AddSingleton<Melvimex.Common.Interfaces.ILogger, MelvimexLoggerFacade>();
            // The file manager is scoped, while the ILogger facade registered just above and the
            // analytics logger wrapper are singletons.
            _ = services.AddScoped<IFileManager, FileManager>();
            _ = services.AddSingleton<IAnalyticsLoggerWrapper, AnalyticsLoggerWrapper>();

            // Builders
            _ = services.AddScoped<IAttachmentBuilder, AttachmentBuilder>();
            _ = services.AddScoped<ISignAttachmentBuilder, SignAttachmentBuilder>();
            _ = services.AddScoped<ISignDocumentUriBuilder, SignDocumentUriBuilder>();
            _ = services.AddScoped<IEmbeddedCardBuilder, EmbeddedCardBuilder>();

            // Presentation
            _ = services.AddSingleton<ComponentHostRegistry>();

            // Sign outlook services.
            _ = services.AddScoped<SignAttachmentFinder>();
            // The attachment finder and reader are registered by concrete type only, one instance
            // per scope.
            _ = services.AddScoped<SignAttachmentReader>();

            //Mail
            _ = services.AddScoped<IEmailAddressValidator, EmailAddressValidator>();

            // Label
            _ = services.AddScoped<IMailLabelManager, MailLabelManager>();

            // Utility.
            _ = services.AddScoped<IRetryManager, RetryManager>();
            // The same collection is returned so calls can be chained, and it is not copied.
            return services;
        }
    }
}
