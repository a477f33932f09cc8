/*
 * Builds the plugin's object graph by hand and publishes it through the static MelvimexCore
 * locator, then attaches message processors and a hosted view from the DI container. Build takes
 * the host-provided services as parameters and creates the account, session, sign-in and sign-out,
 * middleware and version-support objects in dependency order. Most of these objects are
 * constructed once and shared by reference, so one instance can back several interfaces. The
 * finished objects are then handed to MelvimexCore.Set. Boot works only through IServiceProvider
 * and is meant to follow Build, so that anything it resolves can already read the locator.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Melvimex.Accounts;
using Melvimex.Collections;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Configuration.UserConfiguration;
using Melvimex.Configuration;
using Melvimex.Core.Account.Middleware;
using Melvimex.Core.Account.Provider;
using Melvimex.Core.Account.Processor;
using Melvimex.Core.Account.Service;
using Melvimex.Core.Account.Service.Contracts;
using Melvimex.Core.Authentication.Service;
using Melvimex.Core.Authentication.Service.Contracts;
using Melvimex.Core.Http.Service;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Core.Message.Processor.Contracts;
using Melvimex.Core.Time.Service;
using Melvimex.Internal;
using Melvimex.Internal.Account.Manager;
using Melvimex.Internal.Account.Middleware;
using Melvimex.Internal.Account.Processor;
using Melvimex.Internal.Account.Service;
using Melvimex.Internal.Cache;
using Melvimex.Internal.HttpsRequestValidation;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Network.Middleware;
using Melvimex.Internal.Network.Model;
using Melvimex.Internal.Support.Loader;
using Melvimex.Internal.Support.Middleware;
using Melvimex.Internal.Support.Provider;
using Melvimex.Internal.Support.Service;
using Melvimex.Internal.Support.Service.Contracts;
using Melvimex.Internal.Support.Validator;
using Melvimex.Internal.Support.Validator.Contracts;
using Melvimex.Internal.Utils;
using Melvimex.Internal.Webapp;
using Melvimex.Legacy;
using Melvimex.Office.Interop.Mail;
using Melvimex.OfficePlugin.Labels;
using Melvimex.OfficePlugin.Legacy;
using Melvimex.Presentation.Component;
using Melvimex.Rules;
using Melvimex.Sign.Message.Processor;
using Melvimex.Sign.Presentation.View;
using Melvimex.Sign.Session.Subscriber;
using Melvimex.Validation.Dane;
using ILogger = Melvimex.Common.Interfaces.ILogger;

namespace Melvimex.OfficePlugin.DependencyInjection
{
    /// <summary>
    /// A static class with no state of its own: every object it creates either lives in locals of
    /// Build or is handed to MelvimexCore, so the class keeps nothing between calls.
    /// </summary>
    [Obsolete("DO NOT USE! Only here for legacy reasons.")]
    public static class ContainerBuilder
    {
        /// <summary>
        /// Fourteen dependencies come from the caller. Only IApiService, resolved many times below,
        /// comes from serviceProvider. GetRequiredService throws InvalidOperationException when
        /// IApiService is not registered, and the throw would stop Build partway through its Set
        /// calls.
        /// </summary>
        [Obsolete("DO NOT USE! Only here for legacy reasons.")]
        public static void Build(
            IServiceProvider serviceProvider,
            IPluginCaller pluginCaller,
            ILoggerFactory loggerFactory,
            IApiClientFactory apiClientFactory,
            IHostEnvironment hostEnvironment,
            IOptionsMonitor<SystemConfiguration> systemConfiguration,
            IPersistentData persistentData,
            IAccountFragmentStore accountFragmentStore,
            IAccountFragmentProvider accountFragmentProvider,
            IApplicationState applicationState,
            IUserConfigurationManager userConfigurationManager,
            IAccountUtilsFacade accountUtilsFacade,
            IHighlyConfidentialDomainsRules highlyConfidentialDomainsRules,
            IMailBodyProvider mailBodyProvider)
        {
            // One facade serves as the logger for the login, session, alias, delegation, retry and
            // version managers. It is also registered under both ILogger and IAnalytics further
            // down, so all those paths log through the same object.
            var melvimexLoggerFacade = new MelvimexLoggerFacade(loggerFactory);

            // Account
            var accountStore = new AccountStore(loggerFactory.CreateLogger<AccountStore>());
            // The repository wraps the store created just above. Both are registered separately
            // later, so code using either one sees the same underlying store.
            var accountRepository = new AccountRepository(accountStore);
            // Registered later as IMelvimexAccountFactory. The AccountManager below receives this
            // same factory, so the manager and locator users create accounts the same way.
            var melvimexAccountFactory = new MelvimexAccountFactory(loggerFactory.CreateLogger<MelvimexAccountFactory>());

            // Each GetRequiredService call returns whatever the provider's registration for
            // IApiService yields. Whether these services share one API instance depends on how
            // that registration was made, not on this method.
            var authenticationService =
                new AuthenticationService(
                    serviceProvider.GetRequiredService<IApiService>(),
                    systemConfiguration,
                    loggerFactory.CreateLogger<AuthenticationService>());
            // Passed to both the sign-in service and the auth confirmation processor, and
            // registered under two token interfaces, so all four uses share one object.
            var trustedClientService = new TrustedClientService(serviceProvider.GetRequiredService<IApiService>());
            // The SSO and MFA services are created here only so that SignInService can receive
            // them. Each is also registered in the locator under its interfaces.
            var sSOService = new SSOService(serviceProvider.GetRequiredService<IApiService>());
            var mFAService = new MFAService(serviceProvider.GetRequiredService<IApiService>());
            // One password service backs IPasswordService, IPasswordScoreService and the
            // ChangePasswordService created during registration.
            var passwordService = new PasswordService(serviceProvider.GetRequiredService<IApiService>());
            // Shared by the auth confirmation processor and the IAccountProfileService
            // registration.
            var accountProfileService = new AccountProfileService(serviceProvider.GetRequiredService<IApiService>());

            // The web socket is created before SignOutService because sign-out takes it as a
            // dependency; the same instance is later registered as IMelvimexWebSocket.
            var melvimexWebSocket = new MelvimexWebSocket();

            // One UI controller feeds LoginStateManager and SignSessionValidator and is registered
            // as IUIController. All three therefore act on the same UI state.
            var melvimexUIController = new MelvimexUIController();

            // The three post-processors are separate AccountProcessor instances over the same
            // repository. Each is registered under its own interface (sign-in, remove and
            // sign-out), so the roles do not share an instance even though they share a type.
            var postSignInProcessor = new AccountProcessor(accountRepository);
            var postRemoveProcessor = new AccountProcessor(accountRepository);
            var postSignOutProcessor = new AccountProcessor(accountRepository);
            // Needs the profile and trusted-client services above, which is why it comes after
            // them and before SignInService.
            var authConfirmationProcessor = new AuthConfirmationProcessor(accountProfileService, trustedClientService);
            // Takes the sign-out post-processor, so it runs on the repository that AccountManager
            // and SessionManager also use.
            var signOutService =
                new SignOutService(
                            authenticationService,
                            melvimexWebSocket,
                            postSignOutProcessor,
                            loggerFactory.CreateLogger<SignOutService>());

            // Collects the four auth services, the confirmation processor and the post sign-in
            // processor. It is then used by AccountSessionProvider, SessionManager and the locator
            // under both its concrete type and ITokenSignInService.
            var signInService =
                new SignInService(
                    authenticationService,
                    trustedClientService,
                    sSOService,
                    mFAService,
                    authConfirmationProcessor,
                    postSignInProcessor,
                    systemConfiguration,
                    loggerFactory.CreateLogger<SignInService>());

            // The same clock drives session timing and the unsupported-versions provider in the
            // support section, so both use one time source.
            var clockService = new ClockService();
            // Needs the clock, so it must be created after ClockService.
            var sessionService = new SessionService(serviceProvider.GetRequiredService<IApiService>(), clockService);

            // Joins the session and sign-in services. SessionManager consumes it as its session
            // source.
            var accountSessionProvider = new AccountSessionProvider(
                sessionService,
                signInService);

            var loginStateManager =
                new LoginStateManager(
                    melvimexUIController,
                    melvimexLoggerFacade);

            // One logout manager is shared by SessionManager, AccountManager,
            // TokenRefreshMiddleware and AutoSignInManager. It also reads persistentData, so they
            // all see the same explicit-logout record.
            var explicitLogoutManager =
                new ExplicitLogoutManager(
                    accountRepository,
                    persistentData);

            // Built only after sign-in, sign-out, the session provider, the login state and the
            // logout manager exist. Every later session-aware component (setup, delegation,
            // middlewares, auto sign-in) depends on this instance.
            var sessionManager =
                new SessionManager(
                    signInService,
                    signOutService,
                    accountSessionProvider,
                    accountRepository,
                    loginStateManager,
                    explicitLogoutManager,
                    melvimexLoggerFacade);

            // Receives the post-remove processor and the shared logout manager. The remove and
            // sign-out processors and the delegation processor below take this manager, so it must
            // exist before them.
            var accountManager =
                new AccountManager(
                    accountRepository,
                    accountFragmentProvider,
                    accountStore,
                    melvimexAccountFactory,
                    postRemoveProcessor,
                    accountUtilsFacade,
                    userConfigurationManager,
                    explicitLogoutManager,
                    loggerFactory.CreateLogger<AccountManager>());

            // Combines the account and session managers. It is also wrapped by
            // CompletionAwareAccountSetupService in the misc section.
            var accountSetupService = new AccountSetupService(accountManager, sessionManager);

            var accountAliasProvider = new AccountAliasProvider(serviceProvider.GetRequiredService<IApiService>());
            // The alias and delegation providers each get the API service and are used only by
            // their matching processor. The processors are what the locator exposes.
            var accountAliasProcessor =
                new AccountAliasProcessor(
                    accountRepository,
                    accountAliasProvider,
                    melvimexLoggerFacade);

            var accountDelegationProvider =
                new AccountDelegationProvider(serviceProvider.GetRequiredService<IApiService>());
            // Needs both managers and the fragment provider, so it is one of the last account
            // objects built.
            var accountDelegationProcessor =
                new AccountDelegationProcessor(
                    accountDelegationProvider,
                    accountFragmentProvider,
                    accountManager,
                    sessionManager,
                    accountRepository,
                    melvimexLoggerFacade);

            // One retry manager is used by the phone validation processor and registered as
            // IRetryManager. Both therefore share its retry state.
            var retryManager = new RetryManager();
            var accountUpdateProcessor = new AccountUpdateProcessor(userConfigurationManager);
            var accountPhoneValidationProcessor =
                new AccountPhoneValidationProcessor(retryManager, melvimexLoggerFacade);
            var accountRemoveProcessor = new AccountRemoveProcessor(accountRepository, accountManager);
            // Takes the sign-out service, so a sign-out through this processor uses the same path
            // as SignOutService's own callers.
            var accountSignOutProcessor = new AccountSignOutProcessor(accountRepository, accountManager, signOutService);

            // The network state is shared by NetworkStateMiddleware and the locator registration,
            // so readers of the locator see what the middleware records.
            var networkState = new NetworkState();

            // The token refresh, sign-out and SSO auto sign-in middlewares all wrap the one
            // SessionManager built above.
            var tokenRefreshMiddleware =
                new TokenRefreshMiddleware(
                    sessionManager,
                    serviceProvider.GetRequiredService<IApiService>(),
                    explicitLogoutManager,
                    loggerFactory.CreateLogger<TokenRefreshMiddleware>());
            var signOutMiddleware = new SignOutMiddleware(sessionManager);
            var networkStateMiddleware =
                new NetworkStateMiddleware(
                    networkState,
                    apiClientFactory,
                    loggerFactory.CreateLogger<NetworkStateMiddleware>());

            // Reads systemConfiguration along with the session and logout managers. It is used by
            // SSOAutoSignInMiddleware and registered as IAutoSignInManager.
            var autoSignInManager =
                new AutoSignInManager(
                    sessionManager,
                    explicitLogoutManager,
                    systemConfiguration,
                    melvimexLoggerFacade);

            var ssoAutoSignInMiddleware = new SSOAutoSignInMiddleware(
                autoSignInManager,
                serviceProvider.GetRequiredService<IApiService>(),
                melvimexLoggerFacade);

            // -------
            // Support
            // -------

            var unsupportedVersionsLoader = new UnsupportedVersionsLoader();
            // The loader supplies the list of unsupported versions and the shared clock supplies
            // the time. The validator uses the host environment.
            var unsupportedVersionsProvider =
                new UnsupportedVersionsProvider(unsupportedVersionsLoader, clockService, melvimexLoggerFacade);
            var versionSupportValidator = new VersionSupportValidator(hostEnvironment);
            // Combines the provider and validator and receives pluginCaller. The middleware below
            // wraps this service, and it is registered as IVersionSupportService.
            var versionSupportService =
                new VersionSupportService(unsupportedVersionsProvider,
                                          versionSupportValidator,
                                          pluginCaller);
            var versionSupportMiddleware =
                new VersionSupportMiddleware(versionSupportService, serviceProvider.GetRequiredService<IApiService>());

            // ----
            // Misc
            // ----
            var completionAwareAccountSetupService = new CompletionAwareAccountSetupService(accountFragmentStore, accountSetupService, accountRepository, applicationState);

            // Shares the UI controller created for login state.
            var signSessionValidator = new SignSessionValidator(melvimexUIController);
            // Depends only on systemConfiguration, so its place in the order does not matter.
            var mailLabelManager = new MailLabelManager(systemConfiguration);

            // Service locator
            MelvimexCore.Set(systemConfiguration);
            // The store and repository are registered here, the repository once under its concrete
            // type and once as IAccountRepository, with the same instance for both keys.
            MelvimexCore.Set<IAccountStore>(accountStore);
            MelvimexCore.Set<IAccountManager>(accountManager);
            MelvimexCore.Set(accountRepository);
            MelvimexCore.Set<IAccountRepository>(accountRepository);
            // The API service is registered twice: once as returned, and once cast to ApiService.
            // The cast throws InvalidCastException if the provider's IApiService is a different
            // type.
            MelvimexCore.Set(serviceProvider.GetRequiredService<IApiService>());
            MelvimexCore.Set((ApiService)serviceProvider.GetRequiredService<IApiService>());
            // The web app launcher is created inline here and exists only in the locator.
            MelvimexCore.Set(new WebappLauncher(serviceProvider.GetRequiredService<IApiService>()));
            MelvimexCore.Set<IAccountSetupService>(accountSetupService);
            // The authentication, trusted-client, password, sign-in and MFA services below are
            // each registered under more than one key, with each pair sharing the instance built
            // above.
            MelvimexCore.Set<IMultiMethodAuthenticationService>(authenticationService);
            MelvimexCore.Set<ITokenRevokeService>(authenticationService);
            MelvimexCore.Set<ITrustedClientTokenService>(trustedClientService);
            MelvimexCore.Set<ITrustedClientTokenVerificationService>(trustedClientService);
            MelvimexCore.Set<IAccountProfileService>(accountProfileService);
            MelvimexCore.Set<IPasswordService>(passwordService);
            MelvimexCore.Set<IPasswordScoreService>(passwordService);
            // Created inline around the shared password service, so it is reachable only through
            // the locator.
            MelvimexCore.Set(new ChangePasswordService(passwordService));
            MelvimexCore.Set(signInService);
            MelvimexCore.Set<ITokenSignInService>(signInService);
            MelvimexCore.Set(signOutService);
            MelvimexCore.Set<IAutoSignInManager>(autoSignInManager);
            MelvimexCore.Set<ISessionManager>(sessionManager);
            MelvimexCore.Set<IMFAInteractionService>(mFAService);
            MelvimexCore.Set<IMFACodeVerificationService>(mFAService);
            MelvimexCore.Set<ISSOService>(sSOService);
            // Registration by interface keeps the three AccountProcessor instances apart: each
            // role resolves to its own object.
            MelvimexCore.Set<IPostSignInProcessor>(postSignInProcessor);
            MelvimexCore.Set<IPostRemoveProcessor>(postRemoveProcessor);
            MelvimexCore.Set<IPostSignOutProcessor>(postSignOutProcessor);
            MelvimexCore.Set(accountAliasProcessor);
            MelvimexCore.Set(accountDelegationProcessor);
            MelvimexCore.Set(accountUpdateProcessor);
            MelvimexCore.Set(accountPhoneValidationProcessor);
            MelvimexCore.Set(accountRemoveProcessor);
            MelvimexCore.Set(accountSignOutProcessor);
            MelvimexCore.Set(networkState);
            MelvimexCore.Set(tokenRefreshMiddleware);
            MelvimexCore.Set(signOutMiddleware);
            MelvimexCore.Set(networkStateMiddleware);
            MelvimexCore.Set(ssoAutoSignInMiddleware);
            MelvimexCore.Set<IVersionSupportService>(versionSupportService);
            MelvimexCore.Set(versionSupportMiddleware);
            MelvimexCore.Set(completionAwareAccountSetupService);
            MelvimexCore.Set<IExplicitLogoutManager>(explicitLogoutManager);
            MelvimexCore.Set<ISignSessionValidator>(signSessionValidator);
            MelvimexCore.Set<IMailLabelManager>(mailLabelManager);
            // Passed straight through from the caller. Nothing built in this method uses it.
            MelvimexCore.Set(mailBodyProvider);

            // These objects are created after the first registration block and are not passed to
            // anything built earlier. They are reachable only through the registrations that
            // follow.
            var melvimexMain = new MelvimexMain();
            var melvimexTaskScheduler = new MelvimexTaskScheduler();
            var cacheFactory = new CacheFactory();
            var daneCollector = new DaneCollector();
            var tlsaCertificateValidator = new TlsaCertificateValidator();
            // Reads systemConfiguration and is registered under its concrete type.
            var backendNameResolver = new BackendNameResolver(systemConfiguration);

            MelvimexCore.Set(melvimexMain);
            MelvimexCore.Set(backendNameResolver);
            MelvimexCore.Set<IUIController>(melvimexUIController);
            // The logger facade is registered as ILogger, which is the Melvimex interface aliased
            // at the top of the file, not the Microsoft.Extensions.Logging one.
            MelvimexCore.Set<ILogger>(melvimexLoggerFacade);
            // The same facade as ILogger, so analytics and logging go to one object.
            MelvimexCore.Set<IAnalytics>(melvimexLoggerFacade);
            MelvimexCore.Set<ITaskScheduler>(melvimexTaskScheduler);
            // The factory, plugin caller and persisted data are host-provided instances registered
            // unchanged. The factory and persistent data are the same objects
            // NetworkStateMiddleware and ExplicitLogoutManager already hold.
            MelvimexCore.Set(apiClientFactory);
            MelvimexCore.Set<ICacheFactory>(cacheFactory);
            MelvimexCore.Set(pluginCaller);
            MelvimexCore.Set(persistentData);
            // melvimexMain is registered under its concrete type and as IActiveObject, giving one
            // shared instance.
            MelvimexCore.Set<IActiveObject>(melvimexMain);
            // The same web socket that SignOutService received.
            MelvimexCore.Set<IMelvimexWebSocket>(melvimexWebSocket);
            MelvimexCore.Set<IDaneCollector>(daneCollector);
            MelvimexCore.Set<ITlsaCertificateValidator>(tlsaCertificateValidator);
            MelvimexCore.Set<IRetryManager>(retryManager);
            MelvimexCore.Set<IMelvimexAccountFactory>(melvimexAccountFactory);
            MelvimexCore.Set<ILoginStateManager>(loginStateManager);
            // Registered unchanged, so it is the last of the caller's parameters to reach the
            // locator.
            MelvimexCore.Set(highlyConfidentialDomainsRules);
        }

        /// <summary>
        /// Boot resolves its parts from the container rather than from MelvimexCore. It attaches
        /// processors and the hosted view, so it should run only after Build has filled the locator
        /// those parts may read.
        /// </summary>
        [Obsolete("DO NOT USE! Only here for legacy reasons.")]
        public static void Boot(IServiceProvider serviceProvider)
        {
            // MelvimexSignMessage
            serviceProvider.GetRequiredService<MailItemEventSubscriber>().Subscribe();
            // Each of these three lines resolves a host and a processor from the container and
            // registers one into the other. Both sides must be registered in the container or
            // GetRequiredService throws.
            serviceProvider.GetRequiredService<IMelvimexMessagePreSendProcessor>().Register(serviceProvider.GetRequiredService<MelvimexMessageAttachmentProcessor>());
            serviceProvider.GetRequiredService<IMelvimexMessageBodyPreProcessor>().Register(serviceProvider.GetRequiredService<MelvimexMessageEmbeddedCardProcessor>());
            serviceProvider.GetRequiredService<IConversationPreRenderProcessor>().Register(serviceProvider.GetRequiredService<MessageBodiesPreRenderProcessor>());
            // The hosted view is registered under the key "MelvimexSignHostedComponent"; anything
            // that looks the view up must use exactly this key.
            serviceProvider.GetRequiredService<ComponentHostRegistry>().Register<MelvimexSignHostedView>("MelvimexSignHostedComponent");
        }
    }
}
