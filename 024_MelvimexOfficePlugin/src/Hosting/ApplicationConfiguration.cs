/*
 * Performs the one-time wiring of the plugin once the host's service provider exists. Configure
 * first sets up the mediator facade and the configuration manager, then hooks assembly resolution
 * and, if configured, lowers the WPF animation frame rate. Next it initializes core services,
 * registers account processors and HTTP middleware, and finally boots the container builder. The
 * later steps resolve their services through the core service locator.
 */
namespace Melvimex.OfficePlugin.Hosting;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Windows;
using System.Windows.Media.Animation;
using Melvimex;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Configuration;
using Melvimex.Core.Account;
using Melvimex.Core.Account.Middleware;
using Melvimex.Core.Http.Middleware.Contracts;
using Melvimex.OfficePlugin.DependencyInjection;
using Melvimex.OfficePlugin.Mail;
using Melvimex.Internal.Account.Middleware;
using Melvimex.Internal.Account.Processor;
using Melvimex.Internal.HttpsRequestValidation;
using Melvimex.Internal.Network.Middleware;
using Melvimex.Internal.Support.Middleware;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.OfficePlugin.ViewModels;
using System.Net;
using System.Globalization;
using MediatR;

internal class ApplicationConfiguration
{
    private readonly IOptions<SystemConfiguration> _systemConfiguration;
    private readonly IApplicationState _applicationState;
    private readonly IMediator _mediator;
    private readonly IHttpMiddlewareManager _httpMiddlewareManager;
    private readonly IMailItemResolver _mailItemResolver;
    private readonly IOutlookModeResolver _outlookModeResolver;
    private readonly ILogger<ApplicationConfiguration> _logger;
    private readonly ILogger<AssemblyResolver> _assemblyLogger;
    private readonly IServiceProvider _serviceProvider;

    public ApplicationConfiguration(
        IOptions<SystemConfiguration> systemConfiguration,
        IApplicationState applicationState,
        IMediator mediator,
        IHttpMiddlewareManager httpMiddlewareManager,
        IMailItemResolver mailItemResolver,
        IOutlookModeResolver outlookModeResolver,
        ILogger<ApplicationConfiguration> logger,
        ILogger<AssemblyResolver> assemblyResolverLogger,
        IServiceProvider serviceProvider)
    {
        _systemConfiguration = systemConfiguration;
        _applicationState = applicationState;
        _mediator = mediator;
        _httpMiddlewareManager = httpMiddlewareManager;
        _mailItemResolver = mailItemResolver;
        _outlookModeResolver = outlookModeResolver;
        _logger = logger;
        _assemblyLogger = assemblyResolverLogger;
        _serviceProvider = serviceProvider;
    }

    public void Configure()
    {
        _logger.LogInformation("Start application configuration.");

        // Runs before every other step, so later steps that use these static entry points find
        // them already set.
        MediaterFacade.Instance.SetMediator(_mediator);
        SystemConfigurationManager.Instance.Initialize(_serviceProvider.GetRequiredService<IOptionsMonitor<SystemConfiguration>>(), _serviceProvider.GetRequiredService<Microsoft.Extensions.Configuration.IConfiguration>());

        // Each Configure call attaches a new resolver instance; calling Configure twice adds a
        // second handler.
        AppDomain.CurrentDomain.AssemblyResolve += new AssemblyResolver(_assemblyLogger).CurrentDomain_AssemblyResolve;

        try
        {
            // Overriding the default of Timeline.DesiredFrameRateProperty to 1 makes WPF
            // animations that set no rate of their own run at one frame per second. Any exception
            // here is logged and configuration continues.
            if (_systemConfiguration.Value.LowAnimationFrameRate)
            {
                Timeline.DesiredFrameRateProperty.OverrideMetadata(typeof(Timeline), new FrameworkPropertyMetadata { DefaultValue = 1 });
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex);
        }

        InitializeDependencies();

        BootContainerBuilder();

        _logger.LogInformation("Application configuration complete.");
    }

    private void BootContainerBuilder()
    {
        _logger.LogInformation("Start ContainerBuilder boot.");

        ContainerBuilder.Boot(_serviceProvider);

        _logger.LogInformation("ContainerBuilder boot complete.");
    }

    private void InitializeDependencies()
    {
        _logger.LogInformation("Start initialize dependencies.");

        // Pinning is installed before the UI controller, task scheduler and web socket are
        // initialized.
        SetCertificatePinning();

        ((Melvimex.Internal.IInitializable)Common.MelvimexCore.Get<IUIController>()).Initialize();
        Common.MelvimexCore.Get<ITaskScheduler>().Initialize();

        OverrideCulture();

        Common.MelvimexCore.Get<IMelvimexWebSocket>().Initialize();

        // Four post sign-in processors are added to the same host. On the line after these, the
        // remove host is cast to IAccountMultiProcessor in order to register; that cast throws
        // InvalidCastException if the resolved type does not implement it.
        Common.MelvimexCore.Get<IPostSignInProcessor>().Register(Common.MelvimexCore.Get<AccountDelegationProcessor>());
        Common.MelvimexCore.Get<IPostSignInProcessor>().Register(Common.MelvimexCore.Get<AccountAliasProcessor>());
        Common.MelvimexCore.Get<IPostSignInProcessor>().Register(Common.MelvimexCore.Get<AccountUpdateProcessor>());
        Common.MelvimexCore.Get<IPostSignInProcessor>().Register(Common.MelvimexCore.Get<AccountPhoneValidationProcessor>());
        ((IAccountMultiProcessor)Common.MelvimexCore.Get<IPostRemoveProcessor>()).Register(Common.MelvimexCore.Get<AccountRemoveProcessor>());
        Common.MelvimexCore.Get<IPostSignOutProcessor>().Register(Common.MelvimexCore.Get<AccountSignOutProcessor>());

        // Five HTTP middlewares are added one after another to the injected manager, which is the
        // same instance for every call.
        _httpMiddlewareManager.Register(Common.MelvimexCore.Get<SignOutMiddleware>());
        _httpMiddlewareManager.Register(Common.MelvimexCore.Get<SSOAutoSignInMiddleware>());
        _httpMiddlewareManager.Register(Common.MelvimexCore.Get<TokenRefreshMiddleware>());
        _httpMiddlewareManager.Register(Common.MelvimexCore.Get<VersionSupportMiddleware>());
        _httpMiddlewareManager.Register(Common.MelvimexCore.Get<NetworkStateMiddleware>());

        _logger.LogInformation("Initialize dependencies complete.");
    }

    private void SetCertificatePinning()
    {
        // Replaces the process-wide validation callback, so the outcome of every
        // ServicePointManager-based HTTPS certificate check is decided by
        // CertificateSelector.PinPublicKey.
        ServicePointManager.ServerCertificateValidationCallback = CertificateSelector.PinPublicKey;
        // Also process-wide: the per-host connection cap for new ServicePoints comes from
        // configuration.
        ServicePointManager.DefaultConnectionLimit = _systemConfiguration.Value.DefaultConnectionLimit;
    }

    private void OverrideCulture()
    {
        // An empty or whitespace value keeps the current culture. Otherwise the value must be a
        // name CreateSpecificCulture accepts; for example, "de" becomes de-DE.
        if (!string.IsNullOrWhiteSpace(_systemConfiguration.Value.CultureOverwrite))
        {
            // Logs the culture that is being replaced, not the new one.
            _logger.LogInformation("Override culture: " + _applicationState.Value.Culture?.ToString());
            _applicationState.Value.Culture = CultureInfo.CreateSpecificCulture(_systemConfiguration.Value.CultureOverwrite);
        }
    }
}
