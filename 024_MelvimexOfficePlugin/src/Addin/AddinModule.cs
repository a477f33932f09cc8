/*
 * Serves as the Outlook add-in module: designer code builds the ribbon, menu, panes and event
 * wiring, and Outlook's initialize and startup-complete events both call Startup, which does its
 * work once. Startup tunes HTTP connection pooling, builds the application host, passes its
 * services to MelvimexCore, loads the controllers and feature toggles, and then starts the host.
 * Outlook events go first to the host's IOutlookAppEvents through TryRun, and several are then
 * handed to OutlookController. Ribbon and menu clicks go to its RibbonController or
 * CommandBarController. Begin-shutdown, finalize and quit all call ShutdownAsync, whose flag lets
 * only the first caller stop the updater, the controller and the host.
 */
using System;
using System.Diagnostics;
using System.Media;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AddinExpress.MSO;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Melvimex.Accounts;
using Melvimex.Collections;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Configuration;
using Melvimex.Configuration.UserConfiguration;
using Melvimex.Core.Http.Middleware.Contracts;
using Melvimex.Extensions.Configuration;
using Melvimex.Extensions.Configuration.Registry;
using Melvimex.Extensions.Configuration.Remote;
using Melvimex.Extensions.Configuration.Xml;
using Melvimex.Extensions.Hosting;
using Melvimex.Extensions.Logging;
using Melvimex.Internal;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Support.Model;
using Melvimex.Internal.Support.Service.Contracts;
using Melvimex.Internal.Utils;
using Melvimex.Legacy;
using Melvimex.Messages;
using Melvimex.Office.Interop;
using Melvimex.Office.Interop.Mail;
using Melvimex.Office.Interop.Messages;
using Melvimex.OfficePlugin.Controllers;
using Melvimex.OfficePlugin.Controllers.Interfaces;
using Melvimex.OfficePlugin.DependencyInjection;
using Melvimex.OfficePlugin.Events;
using Melvimex.OfficePlugin.Hosting;
using Melvimex.OfficePlugin.Legacy;
using Melvimex.OfficePlugin.Mail;
using Melvimex.OfficePlugin.Metrics;
using Melvimex.OfficePlugin.Utils;
using Melvimex.Rules;
using Melvimex.Windows.Threading;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Melvimex.OfficePlugin.Addin
{
    [GuidAttribute("7FEDA3D9-B58A-403B-82E7-C0A89AEF1CA4")]
    [ProgId("MineNia.AddinModule")]
    public partial class AddinModule : ADXAddinModule, IAddinModule
    {
        /// <summary>
        /// Static, and true only after Load found an Outlook application. HideMelvimex sets it back
        /// to false.
        /// </summary>
        public static bool IsLoaded;

        /// <summary>
        /// May stay null, because Startup gets it with GetService. Every handler therefore uses ?.
        /// inside a using over a possibly null value, which C# allows, so a missing metrics service
        /// just means no measurement. Each MeasureEvent result is disposed when its handler
        /// returns.
        /// </summary>
        private IOutlookEventMetrics _eventMetrics;
        /// <summary>
        /// Periodic update-check timer created by Update on a background thread. StopUpdater
        /// detaches and disposes it during shutdown.
        /// </summary>
        private System.Threading.Timer _updateTimer;
        /// <summary>
        /// Set at the start of Startup, before any work. The second of the initialize and
        /// startup-complete events therefore returns at once, and a Startup that threw part way is
        /// not run again.
        /// </summary>
        private bool _isStarted;
        /// <summary>
        /// Guard for ShutdownAsync, which is reached from begin-shutdown, finalize and quit. Only
        /// the first caller runs the shutdown steps.
        /// </summary>
        private bool _isShuttingDown;
        /// <summary>
        /// Cache for the OutlookMode property. It is null until that property is first read, and
        /// after that the mode stays fixed for this instance.
        /// </summary>
        private OutlookMode? _outlookMode;
        /// <summary>
        /// UI synchronization context captured in Load, after InitializeControllers has made sure
        /// one exists. CheckVersion uses it to send the alert and HideMelvimex back from its
        /// background thread.
        /// </summary>
        private SynchronizationContext _uiContext;

        #region Writing to log

        /// <summary>
        /// Gets the logger.
        /// </summary>
        protected ILogger Logger => PreApplicationHostLogger.Instance<AddinModule>();

        #endregion

        #region Properties

        /// <summary>
        /// Null when the running ADX module instance is not an AddinModule, because of the as cast.
        /// </summary>
        public static AddinModule CurrentInstance => ADXAddinModule.CurrentInstance as AddinModule;

        /// <summary>
        /// Text form of the host bitness, passed to both the first and the remote configuration
        /// source in CreateApplicationHostBuilder.
        /// </summary>
        public string HostBitnessString => HostBitness.ToString();

        /// <summary>
        /// Null whenever the host application object is not Outlook's application. Load uses that
        /// to skip all controller setup.
        /// </summary>
        public Microsoft.Office.Interop.Outlook._Application OutlookApp => HostApplication as Microsoft.Office.Interop.Outlook._Application;
        /// <summary>
        /// Assigned only by InitializeControllers during Load, so it stays null if Outlook was
        /// absent or Load threw early. The event and click handlers guard it with ?. or a null
        /// check.
        /// </summary>
        public IOutlookController OutlookController { get; private set; }
        /// <summary>
        /// Resolved from the host right after StartupLegacy. The send and inspector-close handlers
        /// and ShutdownLegacy call RemoveConnection on it.
        /// </summary>
        internal Melvimex.OfficePlugin.Events.IOutlookItemEvents OutlookItemEvents { get; private set; }

        public OutlookMode OutlookMode
        {
            get
            {
                // Computed on first read only: with at least one Explorer window Outlook counts as
                // Normal, otherwise as Headless. If OutlookApp or Explorers is null, the lifted
                // comparison null > 0 is false, so the result is Headless. For example, an Outlook
                // process with 0 Explorers yields Headless and keeps that value even if a window
                // opens later.
                if (!_outlookMode.HasValue)
                {
                    Logger.LogDebug(string.Format("OutlookApp has '{0}' Explorer(s).", OutlookApp?.Explorers?.Count));

                    _outlookMode = OutlookApp?.Explorers?.Count > 0 ? OutlookMode.Normal : OutlookMode.Headless;
                }

                return _outlookMode.Value;
            }
        }

        /// <summary>
        /// Facade over the built host, assigned in Startup. It is null before Startup has run.
        /// </summary>
        protected IApplicationHost Host { get; private set; }

        /// <summary>
        /// Copied from SystemConfiguration.EnableMelvimexSign by ToggleMelvimexSign. It is false
        /// until then, which makes ToggleMelvimexSignPane a no-op.
        /// </summary>
        private bool MelvimexSignEnabled { get; set; }

        /// <summary>
        /// Explicit interface members that expose the base class host version and name through
        /// IAddinModule.
        /// </summary>
        string IAddinModule.HostVersion => base.HostVersion;

        string IAddinModule.HostName => base.HostName;

        #endregion

        #region Public functions

        /// <summary>
        /// Created in AddinInitialize. Its InspectorActivate event is routed to both the
        /// new-inspector and the inspector-activate handlers, which InitializeComponent also wires
        /// to Outlook's own inspector events.
        /// </summary>
        private ActiveInspectorListener _activeInspectorListener;

        /// <summary>
        /// Shows or hides the sign pane for the current window. A null argument flips the current
        /// visibility, so a visible pane becomes hidden; true or false forces the state. The call
        /// does nothing unless the sign feature is on, a pane form exists and the UI controller
        /// allows a toggle. After each toggle it clears CanToggleSignPane, so a further toggle
        /// needs that flag set again elsewhere.
        /// </summary>
        public void ToggleMelvimexSignPane(bool? enable)
        {
            if (!MelvimexSignEnabled)
            {
                return;
            }

            var pane = melvimexSignPane.GetCurrentForm();
            if (pane is null)
            {
                Logger.LogWarning("Could not get the current instance of MelvimexSignPane");
                return;
            }

            var uiController = Common.MelvimexCore.Get<IUIController>();
            if (!uiController.CanToggleSignPane)
            {
                return;
            }

            pane.Visible = enable ?? !pane.Visible;
            if (pane.Visible)
            {
                pane.Show();
            }
            else
            {
                pane.Hide();
            }
            
            uiController.CanToggleSignPane = false;
        }

        public void ShowReadingPane()
        {
            // Does nothing when the conversation explorer pane has no current form, because of the
            // ?. call.
            melvimexOutlookConversationExplorerPane.GetCurrentForm()?.ActivateStandardPane();
        }

        #endregion

        #region Hosting

        /// <summary>
        /// Runs once, from whichever of AddinInitialize or AddinStartupComplete calls it first;
        /// source only names that caller in the log. The order matters: HTTP settings, then the
        /// host build, then legacy startup that needs Host.Services, then resolving the event
        /// services, and Host.Start last.
        /// </summary>
        protected void Startup(string source)
        {
            if (_isStarted)
            {
                return;
            }

            _isStarted = true;

            Logger.LogInformation($"Startup ({source}).");

            // Cached DNS entries for ServicePointManager connections are refreshed after 30000 ms,
            // that is 30 seconds, for the whole process.
            ServicePointManager.DnsRefreshTimeout = 30000;

            var serviceAddresses = new[]
            {
                "https://app.mailhost.example",
                "https://app.mailhost-org.example",
                "https://app-ipv4.mailhost.example",
                "https://app-ipv4.mailhost-org.example"
            };

            // For each service address, a pooled connection is closed once it has been open for
            // 60000 ms (one minute). Later requests then open new connections, which go through
            // name resolution again.
            foreach (var serviceAddress in serviceAddresses)
            {
                ServicePointManager.FindServicePoint(new Uri(serviceAddress)).ConnectionLeaseTimeout = 60000;
            }

            // The host must be built before StartupLegacy, which reads Host.Services and hands it
            // to MelvimexCore.
            Host = new ApplicationHostFacade(CreateApplicationHostBuilder().Build());

            StartupLegacy();

            // GetRequiredService throws if the item-event service is not registered. The metrics
            // service below is optional and may come back null.
            OutlookItemEvents = Host.Services.GetRequiredService<Melvimex.OfficePlugin.Events.IOutlookItemEvents>();
            _eventMetrics = Host.Services.GetService<IOutlookEventMetrics>();

            Host.Start();

            Logger.LogInformation("Startup complete.");
        }

        /// <summary>
        /// Runs its steps only for the first caller: legacy shutdown (stop flag, updater,
        /// controller quit, event connection) runs synchronously, and then the host is stopped. The
        /// callers are async void handlers, so each returns to Outlook at the first incomplete
        /// await while the host stop continues.
        /// </summary>
        protected async Task ShutdownAsync(string source)
        {
            if (_isShuttingDown)
            {
                return;
            }

            _isShuttingDown = true;

            Logger.LogInformation($"Shutdown ({source})!");

            ShutdownLegacy();

            await Host.StopAsync();
        }

        /// <summary>
        /// Builds the host in stages: configuration sources, an initialization step that gets a
        /// logger, service registration, HTTP middleware, and a final step that configures the
        /// application from the built provider.
        /// </summary>
        protected ApplicationHostBuilder CreateApplicationHostBuilder()
        {
            return new ApplicationHostBuilder()
                .ConfigureConfiguration(builder =>
                {
                    builder
                        .AddConfiguration(options =>
                        {
                            options.AddinHostBitness = HostBitnessString;
                            options.AddinHostName = HostName;
                            options.AddinHostVersion = HostVersion;
                            options.AssemblySemanticVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
                            options.AssemblyInformationalVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
                            // ToString(4) keeps all four parts of the OS version, for example
                            // 10.0.19045.0.
                            options.OSVersion = Environment.OSVersion.Version.ToString(4);
                            options.Is64BitOperatingSystem = Environment.Is64BitOperatingSystem;
                        })
                        .AddXmlConfiguration(options =>
                        {
                            // XML settings are read from the system config path, and the file is
                            // created when it does not exist.
                            options.XmlConfigurationPath = PathProvider.SystemConfigPath;
                            options.CreateIfNotExists = true;
                        })
                        .AddRemoteConfiguration(options =>
                        {
                            // The remote source gets the same host, assembly and OS details as the
                            // first source, plus the location of the remote configuration file.
                            options.AddinHostBitness = HostBitnessString;
                            options.AddinHostName = HostName;
                            options.AddinHostVersion = HostVersion;
                            options.AssemblySemanticVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
                            options.AssemblyInformationalVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
                            options.OSVersion = Environment.OSVersion.Version.ToString(4);
                            options.Is64BitOperatingSystem = Environment.Is64BitOperatingSystem;
                            options.RemoteConfigurationPath = "https://downloads.mailhost.example/officeplugin/config.json";
                        })
                        .AddRegistryConfiguration(options =>
                        {
                            // Registry settings come from two keys: the add-in's own registration
                            // key and the plug-in settings key.
                            options.CurrentUserAddinPath = @"SOFTWARE\Microsoft\Office\Outlook\Addins\MineNia.AddinModule";
                            options.RegistryKeyPath = @"Software\Melvimex\OfficePlugin\Settings\";
                        });
                })
                .InitializeApplication((logger, _) =>
                {
                    // The initialization step receives the logger supplied by the builder,
                    // together with this module.
                    new ApplicationInitialization(this, logger).Initialize();
                })
                .ConfigureServices((services, _) =>
                {
                    // AddMelvimexServices gets this module and a callback. The callback resolves a
                    // set of services from the provider and passes them to ContainerBuilder.Build,
                    // together with a PluginCaller that wraps this module and the account mode
                    // resolver. Each one is resolved with GetRequiredService, so a missing
                    // registration throws at this point.
                    services.AddMelvimexServices(this, serviceProvider =>
                    {
                        ContainerBuilder.Build(
                            serviceProvider,
                            new PluginCaller(this, serviceProvider.GetRequiredService<IAccountModeResolver>()),
                            serviceProvider.GetRequiredService<ILoggerFactory>(),
                            serviceProvider.GetRequiredService<IApiClientFactory>(),
                            serviceProvider.GetRequiredService<IHostEnvironment>(),
                            serviceProvider.GetRequiredService<IOptionsMonitor<Melvimex.Configuration.SystemConfiguration>>(),
                            serviceProvider.GetRequiredService<IPersistentData>(),
                            serviceProvider.GetRequiredService<IAccountFragmentStore>(),
                            serviceProvider.GetRequiredService<IAccountFragmentProvider>(),
                            serviceProvider.GetRequiredService<IApplicationState>(),
                            serviceProvider.GetRequiredService<IUserConfigurationManager>(),
                            serviceProvider.GetRequiredService<IAccountUtilsFacade>(),
                            serviceProvider.GetRequiredService<IHighlyConfidentialDomainsRules>(),
                            serviceProvider.GetRequiredService<IMailBodyProvider>());
                    });
                })
                .ConfigureMiddleware(app =>
                {
                    // The exception logging middleware is registered before the threading
                    // middleware.
                    app.UseMiddleware<ExceptionLoggingMiddleware>();
                    app.UseMiddleware<IThreadingMiddleware>();
                })
                .ConfigureApplication((serviceProvider, _) =>
                {
                    // The final step gets the built provider and configures the application with
                    // system options, application state, the mediator, the HTTP middleware
                    // manager, the mail item and Outlook mode resolvers, and two loggers.
                    new ApplicationConfiguration(
                        serviceProvider.GetRequiredService<IOptions<Melvimex.Configuration.SystemConfiguration>>(),
                        serviceProvider.GetRequiredService<IApplicationState>(),
                        serviceProvider.GetRequiredService<IMediator>(),
                        serviceProvider.GetRequiredService<IHttpMiddlewareManager>(),
                        serviceProvider.GetRequiredService<IMailItemResolver>(),
                        serviceProvider.GetRequiredService<IOutlookModeResolver>(),
                        serviceProvider.GetRequiredService<ILogger<ApplicationConfiguration>>(),
                        serviceProvider.GetRequiredService<ILogger<AssemblyResolver>>(),
                        serviceProvider).Configure();
                });
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Failures from Load or ToggleFeatures are logged as a warning and not rethrown, so
        /// Startup still resolves the event services and starts the host. If Load throws,
        /// ToggleFeatures is skipped.
        /// </summary>
        private void StartupLegacy()
        {
            // This must come first: Load, InitializeControllers and the version check all resolve
            // services through MelvimexCore.Get.
            Common.MelvimexCore.SetServiveProvider(Host.Services);

            // The options value is read once here and passed to ToggleFeatures. ToggleMelvimexSign
            // reads it again from the host.
            var systemConfiguration = Host.Services.GetRequiredService<IOptions<Melvimex.Configuration.SystemConfiguration>>().Value;

            try
            {
                Load();

                ToggleFeatures(systemConfiguration);
            }
            catch (Exception ex)
            {
                Logger.LogWarning(ex, ex.Message);
            }
        }

        /// <summary>
        /// Sets the stop flag, disposes the update timer and starts the controller's QuitAsync
        /// without awaiting it, all inside TryExecute. It then removes the item event connection.
        /// </summary>
        private void ShutdownLegacy()
        {
            AddinCallWrapper.TryExecute(() =>
            {
                AddinCallWrapper.SetStopped();
                StopUpdater();
                OutlookController?.QuitAsync();
            });
            OutlookItemEvents?.RemoveConnection();
        }

        /// <summary>
        /// Builds the OutlookController from services in MelvimexCore, wires the ribbon to it, then
        /// initializes it. Order matters: the ribbon setup needs the controller's RibbonController,
        /// and Initialize runs last.
        /// </summary>
        private void InitializeControllers()
        {
            Logger.LogInformation( "Start initialize controllers." );

            OutlookController = new OutlookController(
                this,
                Common.MelvimexCore.Get<IAccountStore>(),
                Common.MelvimexCore.Get<ISessionManager>(),
                Common.MelvimexCore.Get<ICurrentMessageManager>(),
                Common.MelvimexCore.Get<IMailItemResolver>(),
                Common.MelvimexCore.Get<IComObjectManager>(),
                Common.MelvimexCore.Get<IUserPropertyStore>(),
                Common.MelvimexCore.Get<IMailHeaderStore>(),
                Common.MelvimexCore.Get<IAccountManager>(),
                Common.MelvimexCore.Get<IMailStore>(),
                Common.MelvimexCore.Get<IMailIconUtilities>(),
                Common.MelvimexCore.Get<IOutlookModeResolver>(),
                Common.MelvimexCore.Get<IApplicationState>(),
                Common.MelvimexCore.Get<IMailBodyProvider>(),
                Common.MelvimexCore.Get<IPathProvider>(),
                Common.MelvimexCore.Get<IUserConfigurationManager>(),
                Common.MelvimexCore.Get<IRetryManager>(),
                Common.MelvimexCore.Get<IGeneralUtilsFacade>(),
                Common.MelvimexCore.Get<IMelvimexDraftMessageEventPublisher>());

            // Installs a WinForms synchronization context when the thread has none, so the context
            // that Load captures into _uiContext afterwards is not null.
            SetSynchronizationContext();
            SetupRibbonController();

            OutlookController.Initialize();

            Logger.LogInformation( "Initialize controllers complete." );
        }

        /// <summary>
        /// Applies the configuration switches: the sign feature, the secure attachment menu, and
        /// the debug settings button, which InitializeComponent creates hidden.
        /// </summary>
        private void ToggleFeatures(SystemConfiguration systemConfiguration)
        {
            Logger.LogInformation("Start toggle features.");

            ToggleMelvimexSign();

            melvimexButtonAddAttachment.Visible = systemConfiguration.AreMelvimexAttachmentsEnabled;
            melvimexButtonSettings.Visible = systemConfiguration.DebugSettings;

            Logger.LogInformation("Toggle features complete.");
        }

        private void ToggleMelvimexSign()
        {
            var systemConfiguration = Host.Services.GetRequiredService<IOptions<Melvimex.Configuration.SystemConfiguration>>().Value;

            MelvimexSignEnabled = systemConfiguration.EnableMelvimexSign;

            // The sign group and its overview button both follow the same flag.
            melvimexGroupSign.Visible = MelvimexSignEnabled;
            melvimexButtonSignOverview.Visible = MelvimexSignEnabled;

            // The sign pane is registered with the forms manager only when the feature is on.
            // Otherwise GetCurrentForm returns no form, and ToggleMelvimexSignPane has already
            // returned before that point.
            if (MelvimexSignEnabled)
            {
                melvimexOutlookFormsManager.Items.Add(melvimexSignPane);
            }
        }

        /// <summary>
        /// Does nothing when the host is not Outlook, which leaves IsLoaded false and
        /// OutlookController null. Otherwise it builds the controllers on the calling thread and
        /// captures the UI context. It then hands the update timer setup, the version check and
        /// MelvimexMain.Start to TryRunOnBackgroundThread.
        /// </summary>
        private void Load()
        {
            if (OutlookApp == null) return;

            IsLoaded = true;

            Logger.LogInformation( "Start AddinModule load." );

            OutlookActions.Addin = this;

            InitializeControllers();

            // Must come after InitializeControllers, which installs the context captured here.
            // CheckVersion later sends work back through it.
            _uiContext = SynchronizationContext.Current;

            AddinCallWrapper.TryRunOnBackgroundThread(() => Update());
            Logger.LogInformation( "Update complete." );

            AddinCallWrapper.TryRunOnBackgroundThread(() => CheckVersion());
            Logger.LogInformation( "Check version complete." );

            AddinCallWrapper.TryRunOnBackgroundThread(() => MelvimexMain.Start());
            Logger.LogInformation( "MelvimexMain start complete." );

            Logger.LogInformation( "AddinModule load complete." );
        }

        /// <summary>
        /// Runs on a background thread and blocks until the version service answers. Only an
        /// explicit IsVersionSupported of false has an effect: a null result makes the ?. chain
        /// null, and null == false is false, so nothing happens. In the unsupported case the alert
        /// and HideMelvimex run on the UI context through the synchronous Send.
        /// </summary>
        private void CheckVersion()
        {
            var versionCheckResult = Task.Run(() => GetVersionCheckResult()).GetAwaiter().GetResult();

            if (versionCheckResult?.ValidationResult.IsVersionSupported == false)
            {
                _uiContext.Send(_ =>
                {
                    Common.MelvimexCore.Get<IUIController>().ShowAlertForDisabled(versionCheckResult.ValidationResult.Message, versionCheckResult.UpdateAvailable);
                    HideMelvimex();
                }, null);
            }
        }

        private void SetSynchronizationContext()
        {
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            }
        }

        /// <summary>
        /// Passes the lowercased two-letter language code of the application culture, for example
        /// en.
        /// </summary>
        private async Task<VersionCheckResult> GetVersionCheckResult()
        {
            var checkResult = await Common.MelvimexCore.Get<IVersionSupportService>().CheckCurrentVersion(
                ApplicationStateInstance.Instance.Value.Culture.TwoLetterISOLanguageName.ToLower());

            return checkResult;
        }

        /// <summary>
        /// Marks the add-in as not loaded and removes its UI: the main menu no longer serves the
        /// ribbon, and the ribbon tab is hidden.
        /// </summary>
        private void HideMelvimex()
        {
            IsLoaded = false;        

            // Disable the Ribbon and the CommandBar
            melvimexMainMenu.UseForRibbon = false;
            melvimexRibbonTab.Visible = false;
        }

        /// <summary>
        /// Turns the legacy command bar off and then hands the ribbon controls created in
        /// InitializeComponent to the controller's RibbonController, before
        /// OutlookController.Initialize runs.
        /// </summary>
        private void SetupRibbonController()
        {
            var ribbonController = OutlookController.RibbonController;

            TurnRibbonAndCommandBarOff();

            ribbonController.RibbonTab = melvimexRibbonTab;
            ribbonController.ButtonLogout = melvimexButtonLogout;
            ribbonController.ButtonLogin = melvimexButtonLogin;
            ribbonController.ButtonAccounts = melvimexButtonAccountsOverview;
            ribbonController.ButtonSettings = melvimexButtonAccountSettings;
            ribbonController.ButtonUpdate = melvimexButtonUpdate;
            ribbonController.GroupMain = melvimexGroupMain;
            ribbonController.ButtonAddressBook = melvimexButtonAddressBook;
            ribbonController.ButtonAddAttachment = melvimexButtonAddAttachment;
            ribbonController.ButtonAddressBook = melvimexButtonAddressBook;
            ribbonController.ButtonAddFile = melvimexButtonAddFile;
            ribbonController.ButtonAddFolder = melvimexButtonAddFolder;
            ribbonController.ButtonHelp = melvimexButtonHelp;
            ribbonController.ButtonWizard = melvimexButtonWizard;
            ribbonController.ButtonWizards = melvimexButtonWizards;
            ribbonController.ButtonFeedback = melvimexButtonFeedback;
            ribbonController.GroupCompose = melvimexGroupCompose;
        }

        /// <summary>
        /// Detaches the timer field before disposing it, so a repeated call finds null and does
        /// nothing.
        /// </summary>
        private void StopUpdater()
        {
            var timer = _updateTimer;

            _updateTimer = null;

            timer?.Dispose();
        }

        /// <summary>
        /// Needs OutlookController to exist, because it reaches its CommandBarController.
        /// </summary>
        private void TurnRibbonAndCommandBarOff()
        {
            melvimexMainMenu.UseForRibbon = false;
            OutlookController.CommandBarController.Visible = false;
        }

        /// <summary>
        /// Marks the module as able to update and starts a timer. The timer first fires after
        /// UpdateAddinFirstDelay and then every UpdateAddinRecheckPeriod. Each tick calls
        /// CheckForUpdates with false as the first flag, while the update buttons pass true.
        /// </summary>
        private void Update()
        {
            Updater.SetCanUpdate(this);

            _updateTimer = new System.Threading.Timer(_ =>
            {
                Updater.CheckForUpdates(this, false, true);
            }, null, Melvimex.Common.Resources.UpdateAddinFirstDelay, Melvimex.Common.Resources.UpdateAddinRecheckPeriod);
        }

        /// <summary>
        /// Handles Ctrl+Shift+Z. With a screen reader active, it first plays a sound for the state
        /// before the toggle: Exclamation when the feature is enabled for the current message, Hand
        /// when it is disabled, and none when the state is unknown. It then toggles sending only
        /// when the current message is an IMelvimexMessageOutlookEmail; other messages are left as
        /// they are.
        /// </summary>
        private void OnCtrlShiftZ(ADXKeyDownEventArgs eventArgs)
        {
            if (eventArgs.Ctrl && eventArgs.Shift && eventArgs.VirtualKey == (int)Keys.Z)
            {
                if (ScreenReaderUtils.IsScreenReaderActive())
                {
                    var enabledForCurrentMessage = OutlookController.CurrentMessageOps.MelvimexEnabledForCurrentMessage;
                    if (enabledForCurrentMessage.HasValue)
                    {
                        if (enabledForCurrentMessage.Value)
                        {
                            SystemSounds.Exclamation.Play();
                        }
                        else
                        {
                            SystemSounds.Hand.Play();
                        }
                    }
                }

                if (ApplicationStateInstance.Instance.Value.CurrentMessage is IMelvimexMessageOutlookEmail currentMessage)
                {
                    currentMessage.ToggleSendWithMelvimex();
                }
            }
        }

        /// <summary>
        /// Reacts to Backspace or Delete by checking, 0.3 seconds later, whether the open draft's
        /// Outlook attachments still match its tracked files. For example, with 3 tracked files and
        /// 2 attachments left after a deletion, ProcessAttachments runs. A draft with no tracked
        /// files is ignored, and equal counts cause no work.
        /// </summary>
        private void OnDeleteOrBackspace(ADXKeyDownEventArgs eventArgs)
        {
            var virtualKey = eventArgs.VirtualKey;
            if (virtualKey == (int)Keys.Back || virtualKey == (int)Keys.Delete)
            {
                GeneralAddinUtils.DelayedStart(() =>
                {
                    var draftMessage = OutlookController.CurrentDraftMessage;
                    if (draftMessage == null || draftMessage.MessageFiles.Files.Count <= 0)
                    {
                        return;
                    }

                    // The mail item is released in finally, including when reading the count or
                    // processing the attachments throws.
                    Microsoft.Office.Interop.Outlook.MailItem mailItem = null;
                    try
                    {
                        mailItem = OutlookController.GetCurrentMailFromContext(draftMessage.MelvimexMessageId, false);
                        if (mailItem != null &&
                            Melvimex.OfficePlugin.Controllers.OutlookUtils.AttachmentUtils.GetAttachmentCount(mailItem) != draftMessage.MessageFiles.Files.Count)
                        {
                            OutlookController.AttachmentOps.ProcessAttachments(mailItem, draftMessage, false);
                        }
                    }
                    finally
                    {
                        Melvimex.OfficePlugin.Controllers.OutlookUtils.ReleaserUtils.TryRelease(mailItem);
                    }
                }, TimeSpan.FromSeconds(0.3));
            }
        }

        #endregion

        /// <summary>
        /// Logs through the pre-host logger because the host does not exist yet. Unhandled
        /// UI-thread exceptions are routed to the log before the designer components are created.
        /// </summary>
        public AddinModule()
        {
            Logger.LogInformation("AddinModule started.");

            Application.EnableVisualStyles();
            Application.ThreadException += Application_ThreadException;
            // This call is required for Windows Form Designer support.
            InitializeComponent();

            Logger.LogInformation("AddinModule component initialization complete.");
        }

        /// <summary>
        /// Creates the component container on demand, so the module has a container even before
        /// InitializeComponent assigns one.
        /// </summary>
        public override System.ComponentModel.IContainer GetContainer()
        {
            if (this.components == null)
            {
                this.components = new System.ComponentModel.Container();
            }
            return this.components;
        }

        /// <summary>
        /// Runs when the assembly is registered with COM. It and the unregister function below
        /// delegate to the ADX base helpers.
        /// </summary>
        [ComRegisterFunction()]
        public static void AddinRegister(System.Type t)
        {
            ADXAddinModule.ADXRegister(t);
        }

        [ComUnregisterFunction()]
        public static void AddinUnregister(System.Type t)
        {
            ADXAddinModule.ADXUnregister(t);
        }

        public override void UninstallControls()
        {
            base.UninstallControls();
        }

        /// <summary>
        /// Passes the event to IOutlookAppEvents and then starts shutdown. The metric is disposed
        /// when the async method finishes, which is after the host stop completes.
        /// </summary>
        private async void AddinModule_AddinBeginShutdown(object sender, EventArgs eventArgs)
        {
            using var metric = _eventMetrics?.MeasureEvent(nameof(AddinModule_AddinBeginShutdown));

            Host.TryRun<IOutlookAppEvents>(e => { e.OnAddinBeginShutdown(sender, eventArgs); });

            await ShutdownAsync(nameof(AddinModule_AddinBeginShutdown));
        }

        /// <summary>
        /// Follows the same sequence as begin-shutdown. If shutdown already ran, ShutdownAsync
        /// returns at once.
        /// </summary>
        private async void AddinModule_AddinFinalize(object sender, EventArgs eventArgs)
        {
            using var metric = _eventMetrics?.MeasureEvent(nameof(AddinModule_AddinFinalize));

            Host.TryRun<IOutlookAppEvents>(e => { e.OnAddinFinalize(sender, eventArgs); });

            await ShutdownAsync(nameof(AddinModule_AddinFinalize));
        }

        /// <summary>
        /// Subscribes both inspector handlers to the active inspector listener and then calls
        /// Startup. _eventMetrics is still null on this first run because Startup sets it, so this
        /// event is not measured.
        /// </summary>
        private void AddinModule_AddinInitialize(object sender, EventArgs eventArgs)
        {
            using var metric = _eventMetrics?.MeasureEvent(nameof(AddinModule_AddinInitialize));

            Logger.LogInformation("Addin initialize.");

            _activeInspectorListener = new ActiveInspectorListener(this);
            _activeInspectorListener.InspectorActivate += OutlookEventListener_NewInspector;
            _activeInspectorListener.InspectorActivate += OutlookEventListener_InspectorActivate;

            Startup(nameof(AddinModule_AddinInitialize));
        }

        /// <summary>
        /// When AddinInitialize already ran Startup, this call returns at once and only the metric
        /// is recorded.
        /// </summary>
        private void AddinModule_AddinStartupComplete(object sender, EventArgs eventArgs)
        {
            using var metric = _eventMetrics?.MeasureEvent(nameof(AddinModule_AddinStartupComplete));

            Startup(nameof(AddinModule_AddinStartupComplete));
        }

        /// <summary>
        /// Every key press goes first to IOutlookAppEvents and then to both key checks, each of
        /// which tests the key itself.
        /// </summary>
        private void AddinModule_OnKeyDown(object sender, ADXKeyDownEventArgs eventArgs)
        {
            using var metric = _eventMetrics?.MeasureEvent(nameof(AddinModule_OnKeyDown));

            Host.TryRun<IOutlookAppEvents>(e => { e.OnKeyDown(sender, eventArgs); });

            OnCtrlShiftZ(eventArgs);
            OnDeleteOrBackspace(eventArgs);
        }

        /// <summary>
        /// Logs exceptions raised on WinForms UI threads through the pre-host logger.
        /// </summary>
        private void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            Logger.LogError(e.Exception);
        }

        /// <summary>
        /// Passes the explorer to ExplorerOps only when controllers exist and the argument is an
        /// Outlook Explorer. Errors are logged through the core logger and not rethrown to Outlook.
        /// </summary>
        private void OutlookEventListener_ExplorerActivate(object sender, object explorer)
        {
            using var metric = _eventMetrics?.MeasureEvent(nameof(OutlookEventListener_ExplorerActivate));

            Host.TryRun<IOutlookAppEvents>(e => { e.OnExplorerActivate(sender, explorer); });

            try
            {
                if (OutlookController != null &&
                    explorer is Microsoft.Office.Interop.Outlook.Explorer typedExplorer)
                {
                    OutlookController.ExplorerOps.OnExplorerActivate(typedExplorer);
                }
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>().LogException(ex, callingMethod: nameof(OutlookEventListener_ExplorerActivate));
            }
        }

        /// <summary>
        /// Reads Explorers from Outlook and releases that COM object in finally, which is skipped
        /// only when the read itself failed. The failure is logged through the core logger.
        /// </summary>
        private void OutlookEventListener_ExplorerClose(object sender, object explorer)
        {
            using var metric = _eventMetrics?.MeasureEvent(nameof(OutlookEventListener_ExplorerClose));

            Host.TryRun<IOutlookAppEvents>(e => { e.OnExplorerClose(sender, explorer); });

            Microsoft.Office.Interop.Outlook.Explorers explorers = null;
            try
            {
                explorers = OutlookApp.Explorers;
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>().LogException(ex, callingMethod: nameof(OutlookEventListener_ExplorerClose));
            }
            finally
            {
                if (explorers != null)
                {
                    Marshal.ReleaseComObject(explorers);
                }
            }
        }

        /// <summary>
        /// Selection changes, like inline responses below, go only to IOutlookAppEvents and not to
        /// the controller.
        /// </summary>
        private void OutlookEventListener_ExplorerSelectionChange(object sender, object explorer)
        {
            using var metric = _eventMetrics?.MeasureEvent(nameof(OutlookEventListener_ExplorerSelectionChange));

            Host.TryRun<IOutlookAppEvents>(e => { e.OnExplorerSelectionChange(sender, explorer); });
        }

        private void OutlookEventListener_ExplorerInlineResponse(object sender, object itemObject)
        {
            using var metric = _eventMetrics?.MeasureEvent(nameof(OutlookEventListener_ExplorerInlineResponse));

            Host.TryRun<IOutlookAppEvents>(e => { e.OnExplorerInlineResponse(sender, itemObject); });
        }

        /// <summary>
        /// Only mail items are processed: app events first, then the controller's OnSend inside
        /// WrapCall, then removal of the item event connection, with a log line between steps. For
        /// any item type, the handler then forces a collection.
        /// </summary>
        private void OutlookEventListener_ItemSend(object sender, ADXOlItemSendEventArgs eventArgs)
        {
            using var metric = _eventMetrics?.MeasureEvent(nameof(OutlookEventListener_ItemSend));
            
            if (eventArgs.Item is Microsoft.Office.Interop.Outlook.MailItem mailItem)
            {
                MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>().LogMessage("Item send event is being raised", ELogLevel.Info);

                Host.TryRun<IOutlookAppEvents>(e => { e.OnItemSend(sender, eventArgs); });

                MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>().LogMessage("Itemd send wrapped on send called", ELogLevel.Info);

                AddinCallWrapper.WrapCall(() =>
                {
                    OutlookController?.OnSend(sender, eventArgs);
                });

                MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>().LogMessage("Item send wrapped on send returned, removing connection", ELogLevel.Info);

                OutlookItemEvents?.RemoveConnection();

                MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>().LogMessage("Item send connection removed", ELogLevel.Info);
            }

            // Forces a full garbage collection and waits for pending finalizers, so COM wrappers
            // the handler left unreferenced are finalized before it returns.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();

            MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>().LogMessage("Item send Finalizers ran", ELogLevel.Info);
        }

        /// <summary>
        /// Starts an inspector session before the controller sees the window. The lambda casts the
        /// object to Inspector, so any other object makes that cast throw inside TryRun.
        /// </summary>
        private void OutlookEventListener_NewInspector(object sender, object inspector, string folderName)
        {
            using var metric = _eventMetrics?.MeasureEvent(nameof(OutlookEventListener_NewInspector));

            AddinCallWrapper.TryExecute(() =>
            {
                Logger.LogInformation($"{nameof(OutlookEventListener_NewInspector)}, sender: {sender.GetType().Name}.");

                Host.TryRun<IOutlookAppEvents>(e => { e.OnNewInspector(sender, inspector, folderName); });
                Host.TryRun<Melvimex.Interop.Manager.Contracts.IInspectorSessionManager>(m => { m.StartSession((Microsoft.Office.Interop.Outlook.Inspector)inspector); });

                OutlookController.InspectorOps.OnNewInspector(sender, inspector);
            });

            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Mirrors the new-inspector handler with ActivateSession. It forwards to InspectorOps only
        /// for a real Inspector while controllers exist, and the hash goes only to debug output.
        /// </summary>
        private void OutlookEventListener_InspectorActivate(object sender, object inspector, string folderName)
        {
            using var metric = _eventMetrics?.MeasureEvent(nameof(OutlookEventListener_InspectorActivate));

            AddinCallWrapper.TryExecute(() =>
            {
                Logger.LogInformation($"{nameof(OutlookEventListener_InspectorActivate)}, sender: {sender.GetType().Name}.");

                Host.TryRun<IOutlookAppEvents>(e => { e.OnInspectorActivate(sender, inspector, folderName); });
                Host.TryRun<Melvimex.Interop.Manager.Contracts.IInspectorSessionManager>(m => { m.ActivateSession((Microsoft.Office.Interop.Outlook.Inspector)inspector); });

                if (inspector is Microsoft.Office.Interop.Outlook.Inspector typedInspector && OutlookController != null)
                {
                    OutlookController.InspectorOps.OnInspectorActivate(typedInspector);

                    var hash = inspector.GetHashCode();

                    Debug.WriteLine($"Inspector activated. {hash}");
                }
            });

            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Sends only app events and DeactivateSession; the controller is not told about
        /// deactivation.
        /// </summary>
        private void OutlookEventListener_InspectorDeactivate(object sender, object inspector, string folderName)
        {
            using var metric = _eventMetrics?.MeasureEvent(nameof(OutlookEventListener_InspectorDeactivate));

            AddinCallWrapper.TryExecute(() =>
            {
                Host.TryRun<IOutlookAppEvents>(e => { e.OnInspectorDeactivate(sender, inspector, folderName); });
                Host.TryRun<Melvimex.Interop.Manager.Contracts.IInspectorSessionManager>(m => { m.DeactivateSession((Microsoft.Office.Interop.Outlook.Inspector)inspector); });
            });

            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Ends the inspector session, notifies the controller, removes the item event connection
        /// and forces a collection. It then schedules the explorer activation logic for the active
        /// explorer after a delay of 100, so the explorer side is refreshed once the inspector has
        /// closed.
        /// </summary>
        private void OutlookEventListener_InspectorClose(object sender, object inspector, string folderName)
        {
            using var metric = _eventMetrics?.MeasureEvent(nameof(OutlookEventListener_InspectorClose));

            AddinCallWrapper.TryExecute(() =>
            {
                Host.TryRun<IOutlookAppEvents>(e => { e.OnInspectorClose(sender, inspector, folderName); });
                Host.TryRun<Melvimex.Interop.Manager.Contracts.IInspectorSessionManager>(m => { m.EndSession((Microsoft.Office.Interop.Outlook.Inspector)inspector); });

                MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>().LogMessage("Executing outlookEventListener_InspectorClose",
                    ELogLevel.Verbose);
            
                if (inspector is Microsoft.Office.Interop.Outlook.Inspector inspectorWindow && OutlookController != null)
                {
                    OutlookController.InspectorOps.OnInspectorClose(inspectorWindow);
                }

                if (OutlookItemEvents != null)
                {
                    OutlookItemEvents.RemoveConnection();

                    OutlookController.OnInspectorClosed();
                }
            });

            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();

            GeneralAddinUtils.DelayedStart(() =>
            {
                OutlookController.ExplorerOps.OnExplorerActivate(OutlookController.ExplorerOps.GetActiveExplorer());
            }, 100);
        }

        /// <summary>
        /// Passes the entry ID collection to app events and then to the controller, which is
        /// skipped while it is null.
        /// </summary>
        private void OutlookEventListener_NewMailEx(object sender, string entryIDCollection)
        {
            using var metric = _eventMetrics?.MeasureEvent(nameof(OutlookEventListener_NewMailEx));

            Host.TryRun<IOutlookAppEvents>(e => { e.OnNewMailEx(sender, entryIDCollection); });

            AddinCallWrapper.TryExecute(() =>
            {
                OutlookController?.OnNewEmail(sender, entryIDCollection);
            });
        }

        /// <summary>
        /// Quit also triggers shutdown; whichever of quit, begin-shutdown or finalize comes first
        /// does the work.
        /// </summary>
        private async void OutlookEventListener_Quit(object sender, EventArgs eventArgs)
        {
            using var metric = _eventMetrics?.MeasureEvent(nameof(OutlookEventListener_Quit));

            Host.TryRun<IOutlookAppEvents>(e => { e.OnQuit(sender, eventArgs); });

            await ShutdownAsync(nameof(OutlookEventListener_Quit));
        }

        /// <summary>
        /// Most ribbon and menu handlers below run inside WrapCall and use ?., so a click before
        /// Load built the controller does nothing. The update handlers call Updater directly.
        /// </summary>
        private void MelvimexButtonAbout_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddinCallWrapper.WrapCall(() =>
            {
                OutlookController?.RibbonController.OnAboutButtonClicked(sender, control);
            });
        }

        private void MelvimexButtonSignOverview_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddinCallWrapper.WrapCall(() =>
            {
                OutlookController?.RibbonController.OnSignOverviewButtonClicked(sender, control);
            });
        }

        private void MelvimexButtonAccountSettings_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddinCallWrapper.WrapCall(() =>
            {
                OutlookController?.RibbonController.OnAccountSettingsButtonClicked(sender, control, pressed);
            });
        }

        private void MelvimexButtonAccountsOverview_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddinCallWrapper.WrapCall(() =>
            {
                OutlookController?.RibbonController.OnAccountsButtonClicked(sender, control, pressed);
            });
        }

        private void MelvimexButtonAddFile_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddinCallWrapper.WrapCall(() =>
            {
                OutlookController?.RibbonController.OnAttachFileButtonClicked(sender, control, pressed);
            });
        }

        private void MelvimexButtonAddFolder_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddinCallWrapper.WrapCall(() =>
            {
                OutlookController?.RibbonController.OnAttachFolderButtonClicked(sender, control, pressed);
            });
        }

        private void MelvimexButtonAddressBook_Click(object sender, IRibbonControl control, bool pressed)
        {
            AddinCallWrapper.WrapCall(() =>
            {
                OutlookController?.RibbonController.OnAddressBookClicked(sender, control, pressed);
            });
        }

        private void MelvimexButtonFeedback_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddinCallWrapper.WrapCall(() =>
            {
                OutlookController?.RibbonController.OnFeedbackButtonClicked(sender, control, pressed);
            });
        }

        private void MelvimexButtonHelp_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddinCallWrapper.WrapCall(() =>
            {
                OutlookController?.RibbonController.OnHelpButtonClicked(sender, control, pressed);
            });
        }

        private void MelvimexButtonLogin_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddinCallWrapper.WrapCall(() =>
            {
                OutlookController?.RibbonController.OnLoginButtonClicked(sender, control, pressed);
            });
        }

        private void MelvimexButtonLogout_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddinCallWrapper.WrapCall(() =>
            {
                OutlookController?.RibbonController.OnLogoutButtonClicked(sender, control, pressed);
            });
        }

        private void MelvimexButtonSettings_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddinCallWrapper.WrapCall(() =>
            {
                OutlookController?.RibbonController.OnSettingsButtonClicked(sender, control, pressed);
            });
        }

        /// <summary>
        /// Calls Updater with true as the first flag, unlike the timer tick in Update.
        /// </summary>
        private void MelvimexButtonUpdate_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddinCallWrapper.WrapCall(() =>
            {
                Updater.CheckForUpdates(this, true, true);
            });
        }

        /// <summary>
        /// The five tutorial buttons all call OnWizardButtonClicked and differ only in the
        /// Tutorials value they pass.
        /// </summary>
        private void MelvimexButtonWizard_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddinCallWrapper.WrapCall(() =>
            {
                OutlookController?.RibbonController.OnWizardButtonClicked(sender, control, pressed, Tutorials.FirstNormalUser);
            });
        }

        private void MelvimexButtonWizard2FA_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddinCallWrapper.WrapCall(() =>
            {
                OutlookController?.RibbonController.OnWizardButtonClicked(sender, control, pressed, Tutorials.SecondFactor);
            });
        }

        private void MelvimexButtonWizardBusinessrule_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddinCallWrapper.WrapCall(() =>
            {
                OutlookController?.RibbonController.OnWizardButtonClicked(sender, control, pressed, Tutorials.BusinessRule);
            });
        }

        private void MelvimexButtonWizardIncoming_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddinCallWrapper.WrapCall(() =>
            {
                OutlookController?.RibbonController.OnWizardButtonClicked(sender, control, pressed, Tutorials.IncomingMessage);
            });
        }

        private void MelvimexButtonWizardMessage_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            AddinCallWrapper.WrapCall(() =>
            {
                OutlookController?.RibbonController.OnWizardButtonClicked(sender, control, pressed, Tutorials.Message);
            });
        }

        /// <summary>
        /// The main menu handlers forward to CommandBarController; the help and tutorial handlers
        /// do not pass the sender on.
        /// </summary>
        private void MelvimexMainMenuAbout_Click(object sender)
        {
            AddinCallWrapper.WrapCall(() =>
            {
                OutlookController?.CommandBarController.OnAboutMainMenuButtonClicked(sender);
            });
        }

        private void MelvimexMainMenuHelp_Click(object sender)
        {
            AddinCallWrapper.WrapCall(() =>
            {
                OutlookController?.CommandBarController.OnHelpMainMenuClicked();
            });
        }

        private void MelvimexMainMenuManageAccounts_Click(object sender)
        {
            AddinCallWrapper.WrapCall(() =>
            {
                OutlookController?.CommandBarController.OnAccountsMainMenuButtonClicked(sender);
            });
        }

        private void MelvimexMainMenuTutorial_Click(object sender)
        {
            AddinCallWrapper.WrapCall(() =>
            {
                OutlookController?.CommandBarController.OnTutorialMainMenuClicked();
            });
        }

        private void MelvimexMainMenuUpdate_Click(object sender)
        {
            AddinCallWrapper.WrapCall(() =>
            {
                Updater.CheckForUpdates(this, true, true);
            });
        }

        /// <summary>
        /// Bound to the keyboard shortcut set up in InitializeComponent. It focuses the top bar
        /// pane of the current inspector when one exists.
        /// </summary>
        private void MelvimexKeyboardShortcut_Action(object sender)
        {
            var form = melvimexOutlookTopBarInspectorPane.GetCurrentForm();
            form?.Focus();
        }

        /// <summary>
        /// Owns the designer components created with it, which Dispose releases together.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private AddinExpress.MSO.ADXRibbonTab melvimexRibbonTab;
        private AddinExpress.MSO.ADXRibbonGroup melvimexGroupMain;
        /// <summary>
        /// Outlook application event source. InitializeComponent wires its events to the handlers
        /// in this class.
        /// </summary>
        private AddinExpress.MSO.ADXOutlookAppEvents outlookEventListener;
        private System.Windows.Forms.ImageList melvimexIconList;
        private AddinExpress.MSO.ADXRibbonButton melvimexButtonLogout;
        private AddinExpress.MSO.ADXRibbonGroup melvimexGroupOtheroptions;
        private AddinExpress.MSO.ADXRibbonButton melvimexButtonSettings;
        private AddinExpress.MSO.ADXRibbonButton melvimexButtonAbout;
        /// <summary>
        /// Manages the Outlook panes. The sign pane joins its items only through
        /// ToggleMelvimexSign.
        /// </summary>
        private AddinExpress.OL.ADXOlFormsManager melvimexOutlookFormsManager;
        private AddinExpress.MSO.ADXRibbonButton melvimexButtonLogin;
        private AddinExpress.OL.ADXOlFormsCollectionItem melvimexOutlookConversationInspectorPane;
        private AddinExpress.OL.ADXOlFormsCollectionItem melvimexOutlookConversationExplorerPane;
        private AddinExpress.MSO.ADXRibbonButton melvimexButtonAccountsOverview;
        private AddinExpress.MSO.ADXRibbonButton melvimexButtonUpdate;
        private AddinExpress.OL.ADXOlFormsCollectionItem melvimexOutlookTopBarInspectorPane;
        private AddinExpress.OL.ADXOlFormsCollectionItem melvimexOutlookReplyConversationInspectorPane;
        private AddinExpress.OL.ADXOlFormsCollectionItem adxOlFormsCollectionItem2;
        private AddinExpress.OL.ADXOlFormsCollectionItem melvimexOutlookTopBarExplorerPane;
        private AddinExpress.OL.ADXOlFormsCollectionItem melvimexOutlookReplyConversationExplorerPane;
        private AddinExpress.MSO.ADXRibbonGroup melvimexGroupCompose;
        private AddinExpress.MSO.ADXRibbonButton melvimexButtonHelp;
        private AddinExpress.MSO.ADXRibbonButton melvimexButtonWizard;
        /// <summary>
        /// Legacy main menu. InitializeComponent sets its UseForRibbon to true, and ribbon setup
        /// and HideMelvimex turn it back to false.
        /// </summary>
        private AddinExpress.MSO.ADXOlExplorerMainMenu melvimexMainMenu;
        private AddinExpress.MSO.ADXCommandBarPopup melvimexMenuBar;
        private AddinExpress.MSO.ADXCommandBarButton melvimexMainMenuAccounts;
        private AddinExpress.MSO.ADXCommandBarButton melvimexMainMenuAbout;
        private AddinExpress.MSO.ADXCommandBarButton melvimexMainMenuUpdate;
        private AddinExpress.MSO.ADXCommandBarButton melvimexMainMenuTutorial;
        private AddinExpress.MSO.ADXCommandBarButton melvimexMainMenuHelp;
        private AddinExpress.MSO.ADXRibbonButton melvimexButtonAddFile;
        private AddinExpress.MSO.ADXRibbonButton melvimexButtonAddFolder;
        private AddinExpress.MSO.ADXRibbonButton melvimexButtonAddressBook;
        private AddinExpress.MSO.ADXRibbonMenu melvimexButtonAddAttachment;
        private AddinExpress.MSO.ADXRibbonMenu melvimexButtonWizards;
        private AddinExpress.MSO.ADXRibbonButton melvimexButtonWizardMessage;
        private AddinExpress.MSO.ADXRibbonButton melvimexButtonWizard2FA;
        private AddinExpress.MSO.ADXRibbonButton melvimexButtonWizardBusinessrule;
        private AddinExpress.MSO.ADXRibbonButton melvimexButtonWizardIncoming;
        private AddinExpress.MSO.ADXRibbonButton melvimexButtonAccountSettings;
        private AddinExpress.MSO.ADXRibbonButton melvimexButtonFeedback;
        private AddinExpress.MSO.ADXRibbonGroup melvimexGroupMore;
        private AddinExpress.MSO.ADXKeyboardShortcut melvimexKeyboardShortcut;
        private AddinExpress.OL.ADXOlFormsCollectionItem melvimexSignPane;
        private AddinExpress.OL.ADXOlFormsCollectionItem secureEmailNotificationInspectorPane;
        private AddinExpress.OL.ADXOlFormsCollectionItem secureEmailNotificationExplorerPane;
        private AddinExpress.MSO.ADXRibbonGroup melvimexGroupSign;
        private AddinExpress.MSO.ADXRibbonButton melvimexButtonSignOverview;
        
        /// <summary>
        /// Disposes the component container only on explicit disposal, then lets the base class
        /// clean up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated. Note that the sign pane is created here but added to the forms
        /// manager only by ToggleMelvimexSign.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
            this.melvimexRibbonTab = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.melvimexGroupCompose = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.melvimexButtonAddressBook = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.melvimexButtonAddAttachment = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.melvimexButtonAddFile = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.melvimexButtonAddFolder = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.melvimexGroupMain = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.melvimexButtonAccountsOverview = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.melvimexButtonLogout = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.melvimexButtonLogin = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.melvimexButtonAccountSettings = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.melvimexGroupOtheroptions = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.melvimexButtonWizards = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.melvimexButtonWizard = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.melvimexButtonWizardMessage = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.melvimexButtonWizard2FA = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.melvimexButtonWizardBusinessrule = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.melvimexButtonWizardIncoming = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.melvimexButtonFeedback = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.melvimexButtonHelp = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.melvimexButtonSettings = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.melvimexGroupSign = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.melvimexButtonSignOverview = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.melvimexGroupMore = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.melvimexButtonAbout = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.melvimexButtonUpdate = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.melvimexIconList = new System.Windows.Forms.ImageList(this.components);
            this.outlookEventListener = new AddinExpress.MSO.ADXOutlookAppEvents(this.components);
            this.melvimexOutlookFormsManager = new AddinExpress.OL.ADXOlFormsManager(this.components);
            this.melvimexOutlookTopBarInspectorPane = new AddinExpress.OL.ADXOlFormsCollectionItem(this.components);
            this.melvimexOutlookTopBarExplorerPane = new AddinExpress.OL.ADXOlFormsCollectionItem(this.components);
            this.melvimexOutlookReplyConversationInspectorPane = new AddinExpress.OL.ADXOlFormsCollectionItem(this.components);
            this.melvimexOutlookReplyConversationExplorerPane = new AddinExpress.OL.ADXOlFormsCollectionItem(this.components);
            this.melvimexOutlookConversationExplorerPane = new AddinExpress.OL.ADXOlFormsCollectionItem(this.components);
            this.melvimexOutlookConversationInspectorPane = new AddinExpress.OL.ADXOlFormsCollectionItem(this.components);
            this.secureEmailNotificationExplorerPane = new AddinExpress.OL.ADXOlFormsCollectionItem(this.components);
            this.secureEmailNotificationInspectorPane = new AddinExpress.OL.ADXOlFormsCollectionItem(this.components);
            this.adxOlFormsCollectionItem2 = new AddinExpress.OL.ADXOlFormsCollectionItem(this.components);
            this.melvimexMainMenu = new AddinExpress.MSO.ADXOlExplorerMainMenu(this.components);
            this.melvimexMenuBar = new AddinExpress.MSO.ADXCommandBarPopup(this.components);
            this.melvimexMainMenuAbout = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.melvimexMainMenuAccounts = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.melvimexMainMenuHelp = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.melvimexMainMenuTutorial = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.melvimexMainMenuUpdate = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.melvimexSignPane = new AddinExpress.OL.ADXOlFormsCollectionItem(this.components);
            this.melvimexKeyboardShortcut = new AddinExpress.MSO.ADXKeyboardShortcut(this.components);
            // 
            // melvimexRibbonTab
            // 
            this.melvimexRibbonTab.Caption = "<Melvimex>";
            this.melvimexRibbonTab.Controls.Add(this.melvimexGroupCompose);
            this.melvimexRibbonTab.Controls.Add(this.melvimexGroupMain);
            this.melvimexRibbonTab.Controls.Add(this.melvimexGroupOtheroptions);
            this.melvimexRibbonTab.Controls.Add(this.melvimexGroupSign);
            this.melvimexRibbonTab.Controls.Add(this.melvimexGroupMore);
            this.melvimexRibbonTab.Id = "melvimexRibbonTab";
            this.melvimexRibbonTab.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            // 
            // melvimexGroupCompose
            // 
            this.melvimexGroupCompose.Caption = "<Compose>";
            this.melvimexGroupCompose.Controls.Add(this.melvimexButtonAddressBook);
            this.melvimexGroupCompose.Controls.Add(this.melvimexButtonAddAttachment);
            this.melvimexGroupCompose.Id = "melvimexGroupCompose";
            this.melvimexGroupCompose.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexGroupCompose.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            // 
            // melvimexButtonAddressBook
            // 
            this.melvimexButtonAddressBook.Caption = "<AddressBook>";
            this.melvimexButtonAddressBook.Glyph = global::Melvimex.OfficePlugin.Properties.Resources.icn_melvimex_addressbook_s;
            this.melvimexButtonAddressBook.Id = "melvimexButtonAddressBook";
            this.melvimexButtonAddressBook.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexButtonAddressBook.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            this.melvimexButtonAddressBook.Size = AddinExpress.MSO.ADXRibbonXControlSize.RibbonControlSizeLarge;
            this.melvimexButtonAddressBook.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.MelvimexButtonAddressBook_Click);
            // 
            // melvimexButtonAddAttachment
            // 
            this.melvimexButtonAddAttachment.Caption = "<Secure Attachment>";
            this.melvimexButtonAddAttachment.Controls.Add(this.melvimexButtonAddFile);
            this.melvimexButtonAddAttachment.Controls.Add(this.melvimexButtonAddFolder);
            this.melvimexButtonAddAttachment.Glyph = global::Melvimex.OfficePlugin.Properties.Resources.icn_melvimex_attachements_s;
            this.melvimexButtonAddAttachment.Id = "melvimexButtonAddAttachment";
            this.melvimexButtonAddAttachment.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexButtonAddAttachment.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            this.melvimexButtonAddAttachment.Size = AddinExpress.MSO.ADXRibbonXControlSize.RibbonControlSizeLarge;
            // 
            // melvimexButtonAddFile
            // 
            this.melvimexButtonAddFile.Caption = "<Add File>";
            this.melvimexButtonAddFile.Id = "melvimexButtonAddFile";
            this.melvimexButtonAddFile.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexButtonAddFile.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            this.melvimexButtonAddFile.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.MelvimexButtonAddFile_OnClick);
            // 
            // melvimexButtonAddFolder
            // 
            this.melvimexButtonAddFolder.Caption = "<Add Folder>";
            this.melvimexButtonAddFolder.Id = "melvimexButtonAddFolder";
            this.melvimexButtonAddFolder.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexButtonAddFolder.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            this.melvimexButtonAddFolder.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.MelvimexButtonAddFolder_OnClick);
            // 
            // melvimexGroupMain
            // 
            this.melvimexGroupMain.Caption = "<Settings>";
            this.melvimexGroupMain.Controls.Add(this.melvimexButtonAccountsOverview);
            this.melvimexGroupMain.Controls.Add(this.melvimexButtonLogout);
            this.melvimexGroupMain.Controls.Add(this.melvimexButtonLogin);
            this.melvimexGroupMain.Controls.Add(this.melvimexButtonAccountSettings);
            this.melvimexGroupMain.Id = "melvimexGroupMain";
            this.melvimexGroupMain.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexGroupMain.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            // 
            // melvimexButtonAccountsOverview
            // 
            this.melvimexButtonAccountsOverview.Caption = "<Manage accounts>";
            this.melvimexButtonAccountsOverview.Glyph = global::Melvimex.OfficePlugin.Properties.Resources.icn_manage_accounts_s;
            this.melvimexButtonAccountsOverview.Id = "melvimexButtonAccountsOverview";
            this.melvimexButtonAccountsOverview.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexButtonAccountsOverview.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            this.melvimexButtonAccountsOverview.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.MelvimexButtonAccountsOverview_OnClick);
            // 
            // melvimexButtonLogout
            // 
            this.melvimexButtonLogout.Caption = "<Logout>";
            this.melvimexButtonLogout.Glyph = global::Melvimex.OfficePlugin.Properties.Resources.icn_signout_s;
            this.melvimexButtonLogout.Id = "melvimexButtonLogout";
            this.melvimexButtonLogout.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexButtonLogout.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            this.melvimexButtonLogout.Visible = false;
            this.melvimexButtonLogout.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.MelvimexButtonLogout_OnClick);
            // 
            // melvimexButtonLogin
            // 
            this.melvimexButtonLogin.Caption = "<Sign in>";
            this.melvimexButtonLogin.Glyph = global::Melvimex.OfficePlugin.Properties.Resources.icn_signin_s;
            this.melvimexButtonLogin.Id = "melvimexButtonLogin";
            this.melvimexButtonLogin.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexButtonLogin.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            this.melvimexButtonLogin.Visible = false;
            this.melvimexButtonLogin.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.MelvimexButtonLogin_OnClick);
            // 
            // melvimexButtonAccountSettings
            // 
            this.melvimexButtonAccountSettings.Caption = "<Settings>";
            this.melvimexButtonAccountSettings.Glyph = global::Melvimex.OfficePlugin.Properties.Resources.icn_settings_s;
            this.melvimexButtonAccountSettings.Id = "melvimexButtonAccountSettings";
            this.melvimexButtonAccountSettings.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexButtonAccountSettings.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            this.melvimexButtonAccountSettings.Size = AddinExpress.MSO.ADXRibbonXControlSize.RibbonControlSizeLarge;
            this.melvimexButtonAccountSettings.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.MelvimexButtonAccountSettings_OnClick);
            // 
            // melvimexGroupOtheroptions
            // 
            this.melvimexGroupOtheroptions.Caption = "<Other Options>";
            this.melvimexGroupOtheroptions.Controls.Add(this.melvimexButtonWizards);
            this.melvimexGroupOtheroptions.Controls.Add(this.melvimexButtonFeedback);
            this.melvimexGroupOtheroptions.Controls.Add(this.melvimexButtonHelp);
            this.melvimexGroupOtheroptions.Controls.Add(this.melvimexButtonSettings);
            this.melvimexGroupOtheroptions.Id = "melvimexGroupOtheroptions";
            this.melvimexGroupOtheroptions.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexGroupOtheroptions.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            // 
            // melvimexButtonWizards
            // 
            this.melvimexButtonWizards.Caption = "<Tutorials>";
            this.melvimexButtonWizards.Controls.Add(this.melvimexButtonWizard);
            this.melvimexButtonWizards.Controls.Add(this.melvimexButtonWizardMessage);
            this.melvimexButtonWizards.Controls.Add(this.melvimexButtonWizard2FA);
            this.melvimexButtonWizards.Controls.Add(this.melvimexButtonWizardBusinessrule);
            this.melvimexButtonWizards.Controls.Add(this.melvimexButtonWizardIncoming);
            this.melvimexButtonWizards.Glyph = global::Melvimex.OfficePlugin.Properties.Resources.icn_melvimex_start_s;
            this.melvimexButtonWizards.Id = "melvimexButtonWizards";
            this.melvimexButtonWizards.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexButtonWizards.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            this.melvimexButtonWizards.Size = AddinExpress.MSO.ADXRibbonXControlSize.RibbonControlSizeLarge;
            // 
            // melvimexButtonWizard
            // 
            this.melvimexButtonWizard.Caption = "<General tips>";
            this.melvimexButtonWizard.Id = "melvimexButtonWizard";
            this.melvimexButtonWizard.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexButtonWizard.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            this.melvimexButtonWizard.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.MelvimexButtonWizard_OnClick);
            // 
            // melvimexButtonWizardMessage
            // 
            this.melvimexButtonWizardMessage.Caption = "<New message>";
            this.melvimexButtonWizardMessage.Id = "melvimexButtonWizardMessage";
            this.melvimexButtonWizardMessage.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexButtonWizardMessage.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            this.melvimexButtonWizardMessage.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.MelvimexButtonWizardMessage_OnClick);
            // 
            // melvimexButtonWizard2FA
            // 
            this.melvimexButtonWizard2FA.Caption = "<Extra security>";
            this.melvimexButtonWizard2FA.Id = "melvimexButtonWizard2FA";
            this.melvimexButtonWizard2FA.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexButtonWizard2FA.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            this.melvimexButtonWizard2FA.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.MelvimexButtonWizard2FA_OnClick);
            // 
            // melvimexButtonWizardBusinessrule
            // 
            this.melvimexButtonWizardBusinessrule.Caption = "<Busines rules>";
            this.melvimexButtonWizardBusinessrule.Id = "melvimexButtonWizardBusinessrule";
            this.melvimexButtonWizardBusinessrule.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexButtonWizardBusinessrule.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            this.melvimexButtonWizardBusinessrule.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.MelvimexButtonWizardBusinessrule_OnClick);
            // 
            // melvimexButtonWizardIncoming
            // 
            this.melvimexButtonWizardIncoming.Caption = "<Incoming message>";
            this.melvimexButtonWizardIncoming.Id = "melvimexButtonWizardIncoming";
            this.melvimexButtonWizardIncoming.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexButtonWizardIncoming.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            this.melvimexButtonWizardIncoming.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.MelvimexButtonWizardIncoming_OnClick);
            // 
            // melvimexButtonFeedback
            // 
            this.melvimexButtonFeedback.Caption = "<Feedback>";
            this.melvimexButtonFeedback.Glyph = global::Melvimex.OfficePlugin.Properties.Resources.icn_feedback_s;
            this.melvimexButtonFeedback.Id = "melvimexButtonFeedback";
            this.melvimexButtonFeedback.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexButtonFeedback.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            this.melvimexButtonFeedback.Size = AddinExpress.MSO.ADXRibbonXControlSize.RibbonControlSizeLarge;
            this.melvimexButtonFeedback.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.MelvimexButtonFeedback_OnClick);
            // 
            // melvimexButtonHelp
            // 
            this.melvimexButtonHelp.Caption = "<Help>";
            this.melvimexButtonHelp.Glyph = global::Melvimex.OfficePlugin.Properties.Resources.icn_melvimex_help_s;
            this.melvimexButtonHelp.Id = "melvimexButtonHelp";
            this.melvimexButtonHelp.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexButtonHelp.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            this.melvimexButtonHelp.Size = AddinExpress.MSO.ADXRibbonXControlSize.RibbonControlSizeLarge;
            this.melvimexButtonHelp.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.MelvimexButtonHelp_OnClick);
            // 
            // melvimexButtonSettings
            // 
            this.melvimexButtonSettings.Caption = "<App Settings>";
            this.melvimexButtonSettings.Glyph = global::Melvimex.OfficePlugin.Properties.Resources.icn_settings_s;
            this.melvimexButtonSettings.Id = "melvimexButtonSettings";
            this.melvimexButtonSettings.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexButtonSettings.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            this.melvimexButtonSettings.Size = AddinExpress.MSO.ADXRibbonXControlSize.RibbonControlSizeLarge;
            this.melvimexButtonSettings.Visible = false;
            this.melvimexButtonSettings.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.MelvimexButtonSettings_OnClick);
            // 
            // melvimexGroupSign
            // 
            this.melvimexGroupSign.Caption = "<Sign>";
            this.melvimexGroupSign.Controls.Add(this.melvimexButtonSignOverview);
            this.melvimexGroupSign.Id = "melvimexGroupSign";
            this.melvimexGroupSign.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexGroupSign.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            // 
            // melvimexButtonSignOverview
            // 
            this.melvimexButtonSignOverview.Caption = "<Sign Overview>";
            this.melvimexButtonSignOverview.Glyph = global::Melvimex.OfficePlugin.Properties.Resources.icn_melvimex_sign_s;
            this.melvimexButtonSignOverview.Id = "melvimexButtonSignOverview";
            this.melvimexButtonSignOverview.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexButtonSignOverview.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            this.melvimexButtonSignOverview.Size = AddinExpress.MSO.ADXRibbonXControlSize.RibbonControlSizeLarge;
            this.melvimexButtonSignOverview.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.MelvimexButtonSignOverview_OnClick);
            // 
            // melvimexGroupMore
            // 
            this.melvimexGroupMore.Caption = "<More>";
            this.melvimexGroupMore.Controls.Add(this.melvimexButtonAbout);
            this.melvimexGroupMore.Controls.Add(this.melvimexButtonUpdate);
            this.melvimexGroupMore.Id = "melvimexGroupMore";
            this.melvimexGroupMore.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexGroupMore.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            // 
            // melvimexButtonAbout
            // 
            this.melvimexButtonAbout.Caption = "<About Melvimex>";
            this.melvimexButtonAbout.Glyph = global::Melvimex.OfficePlugin.Properties.Resources.icn_logo_s;
            this.melvimexButtonAbout.Id = "melvimexButtonAbout";
            this.melvimexButtonAbout.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexButtonAbout.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            this.melvimexButtonAbout.Size = AddinExpress.MSO.ADXRibbonXControlSize.RibbonControlSizeLarge;
            this.melvimexButtonAbout.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.MelvimexButtonAbout_OnClick);
            // 
            // melvimexButtonUpdate
            // 
            this.melvimexButtonUpdate.Caption = "<Check Updates>";
            this.melvimexButtonUpdate.Glyph = global::Melvimex.OfficePlugin.Properties.Resources.icn_melvimex_update_s;
            this.melvimexButtonUpdate.Id = "melvimexButtonUpdate";
            this.melvimexButtonUpdate.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexButtonUpdate.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            this.melvimexButtonUpdate.Size = AddinExpress.MSO.ADXRibbonXControlSize.RibbonControlSizeLarge;
            this.melvimexButtonUpdate.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.MelvimexButtonUpdate_OnClick);
            // 
            // melvimexIconList
            // 
            this.melvimexIconList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("melvimexIconList.ImageStream")));
            this.melvimexIconList.TransparentColor = System.Drawing.Color.White;
            this.melvimexIconList.Images.SetKeyName(0, "MELVIMEX_icon_enabled.png");
            this.melvimexIconList.Images.SetKeyName(1, "MELVIMEX_icon_disabled.png");
            // 
            // outlookEventListener
            // 
            this.outlookEventListener.HandleEvents = new AddinExpress.MSO.ADXOutlookAppEvents.HandledOutlookEvents(true, true);
            this.outlookEventListener.ItemSend += new AddinExpress.MSO.ADXOlItemSend_EventHandler(this.OutlookEventListener_ItemSend);
            this.outlookEventListener.Quit += new System.EventHandler(this.OutlookEventListener_Quit);
            this.outlookEventListener.NewInspector += new AddinExpress.MSO.ADXOlInspector_EventHandler(this.OutlookEventListener_NewInspector);
            this.outlookEventListener.InspectorActivate += new AddinExpress.MSO.ADXOlInspector_EventHandler(this.OutlookEventListener_InspectorActivate);
            this.outlookEventListener.InspectorDeactivate += new AddinExpress.MSO.ADXOlInspector_EventHandler(this.OutlookEventListener_InspectorDeactivate);
            this.outlookEventListener.InspectorClose += new AddinExpress.MSO.ADXOlInspector_EventHandler(this.OutlookEventListener_InspectorClose);
            this.outlookEventListener.ExplorerActivate += new AddinExpress.MSO.ADXOlExplorer_EventHandler(this.OutlookEventListener_ExplorerActivate);
            this.outlookEventListener.ExplorerClose += new AddinExpress.MSO.ADXOlExplorer_EventHandler(this.OutlookEventListener_ExplorerClose);
            this.outlookEventListener.ExplorerSelectionChange += new AddinExpress.MSO.ADXOlExplorer_EventHandler(this.OutlookEventListener_ExplorerSelectionChange);
            this.outlookEventListener.NewMailEx += new AddinExpress.MSO.ADXOlNewMailEx_EventHandler(this.OutlookEventListener_NewMailEx);
            this.outlookEventListener.ExplorerInlineResponse += new AddinExpress.MSO.ADXOlExplorerInlineResponse_EventHandler(this.OutlookEventListener_ExplorerInlineResponse);
            // 
            // melvimexOutlookFormsManager
            // 
            this.melvimexOutlookFormsManager.Items.Add(this.melvimexOutlookTopBarInspectorPane);
            this.melvimexOutlookFormsManager.Items.Add(this.melvimexOutlookTopBarExplorerPane);
            this.melvimexOutlookFormsManager.Items.Add(this.melvimexOutlookReplyConversationInspectorPane);
            this.melvimexOutlookFormsManager.Items.Add(this.melvimexOutlookReplyConversationExplorerPane);
            this.melvimexOutlookFormsManager.Items.Add(this.melvimexOutlookConversationExplorerPane);
            this.melvimexOutlookFormsManager.Items.Add(this.melvimexOutlookConversationInspectorPane);
            this.melvimexOutlookFormsManager.Items.Add(this.secureEmailNotificationExplorerPane);
            this.melvimexOutlookFormsManager.Items.Add(this.secureEmailNotificationInspectorPane);
            this.melvimexOutlookFormsManager.SetOwner(this);
            // 
            // melvimexOutlookTopBarInspectorPane
            // 
            this.melvimexOutlookTopBarInspectorPane.Cached = AddinExpress.OL.ADXOlCachingStrategy.OncePerWindowId;
            this.melvimexOutlookTopBarInspectorPane.FormClassName = "Melvimex.OfficePlugin.Addin.OutlookPane.TopBarInspectorPane";
            this.melvimexOutlookTopBarInspectorPane.InspectorAllowedDropRegions = AddinExpress.OL.ADXOlInspectorAllowedDropRegions.ilTop3Section;
            this.melvimexOutlookTopBarInspectorPane.InspectorItemTypes = ((AddinExpress.OL.ADXOlInspectorItemTypes)((AddinExpress.OL.ADXOlInspectorItemTypes.olMail | AddinExpress.OL.ADXOlInspectorItemTypes.olPost)));
            this.melvimexOutlookTopBarInspectorPane.InspectorLayout = AddinExpress.OL.ADXOlInspectorLayout.RightTop;
            this.melvimexOutlookTopBarInspectorPane.InspectorMode = AddinExpress.OL.ADXOlInspectorMode.Write;
            this.melvimexOutlookTopBarInspectorPane.IsHiddenStateAllowed = false;
            this.melvimexOutlookTopBarInspectorPane.IsMinimizedStateAllowed = false;
            this.melvimexOutlookTopBarInspectorPane.Splitter = AddinExpress.OL.ADXOlSplitterBehavior.None;
            // 
            // melvimexOutlookTopBarExplorerPane
            // 
            this.melvimexOutlookTopBarExplorerPane.Cached = AddinExpress.OL.ADXOlCachingStrategy.OncePerSession;
            this.melvimexOutlookTopBarExplorerPane.ExplorerItemTypes = ((AddinExpress.OL.ADXOlExplorerItemTypes)((AddinExpress.OL.ADXOlExplorerItemTypes.olMail | AddinExpress.OL.ADXOlExplorerItemTypes.olPost)));
            this.melvimexOutlookTopBarExplorerPane.ExplorerLayout = AddinExpress.OL.ADXOlExplorerLayout.TopOfListView;
            this.melvimexOutlookTopBarExplorerPane.FormClassName = "Melvimex.OfficePlugin.Addin.OutlookPane.TopBarExplorerPane";
            this.melvimexOutlookTopBarExplorerPane.IsHiddenStateAllowed = false;
            this.melvimexOutlookTopBarExplorerPane.IsMinimizedStateAllowed = false;
            this.melvimexOutlookTopBarExplorerPane.RestoreFromMinimizedState = true;
            // 
            // melvimexOutlookReplyConversationInspectorPane
            // 
            this.melvimexOutlookReplyConversationInspectorPane.Cached = AddinExpress.OL.ADXOlCachingStrategy.OncePerWindowId;
            this.melvimexOutlookReplyConversationInspectorPane.FormClassName = "Melvimex.OfficePlugin.Addin.OutlookPane.ReplyConversationInspectorPane";
            this.melvimexOutlookReplyConversationInspectorPane.InspectorAllowedDropRegions = AddinExpress.OL.ADXOlInspectorAllowedDropRegions.ilBottom3Section;
            this.melvimexOutlookReplyConversationInspectorPane.InspectorItemTypes = ((AddinExpress.OL.ADXOlInspectorItemTypes)((AddinExpress.OL.ADXOlInspectorItemTypes.olMail | AddinExpress.OL.ADXOlInspectorItemTypes.olPost)));
            this.melvimexOutlookReplyConversationInspectorPane.InspectorLayout = AddinExpress.OL.ADXOlInspectorLayout.Bottom;
            this.melvimexOutlookReplyConversationInspectorPane.InspectorMode = AddinExpress.OL.ADXOlInspectorMode.Write;
            this.melvimexOutlookReplyConversationInspectorPane.IsHiddenStateAllowed = false;
            // 
            // melvimexOutlookReplyConversationExplorerPane
            // 
            this.melvimexOutlookReplyConversationExplorerPane.Cached = AddinExpress.OL.ADXOlCachingStrategy.OncePerSession;
            this.melvimexOutlookReplyConversationExplorerPane.ExplorerItemTypes = ((AddinExpress.OL.ADXOlExplorerItemTypes)((AddinExpress.OL.ADXOlExplorerItemTypes.olMail | AddinExpress.OL.ADXOlExplorerItemTypes.olPost)));
            this.melvimexOutlookReplyConversationExplorerPane.ExplorerLayout = AddinExpress.OL.ADXOlExplorerLayout.BottomOfListView;
            this.melvimexOutlookReplyConversationExplorerPane.FormClassName = "Melvimex.OfficePlugin.Addin.OutlookPane.ReplyConversationExplorerPane";
            this.melvimexOutlookReplyConversationExplorerPane.IsMinimizedStateAllowed = false;
            // 
            // melvimexOutlookConversationExplorerPane
            // 
            this.melvimexOutlookConversationExplorerPane.Cached = AddinExpress.OL.ADXOlCachingStrategy.OncePerSession;
            this.melvimexOutlookConversationExplorerPane.ExplorerItemTypes = ((AddinExpress.OL.ADXOlExplorerItemTypes)((AddinExpress.OL.ADXOlExplorerItemTypes.olMail | AddinExpress.OL.ADXOlExplorerItemTypes.olPost)));
            this.melvimexOutlookConversationExplorerPane.ExplorerLayout = AddinExpress.OL.ADXOlExplorerLayout.BottomOfContent;
            this.melvimexOutlookConversationExplorerPane.FormClassName = "Melvimex.OfficePlugin.Addin.OutlookPane.ConversationExplorerPane";
            this.melvimexOutlookConversationExplorerPane.IsHiddenStateAllowed = false;
            this.melvimexOutlookConversationExplorerPane.IsMinimizedStateAllowed = false;
            this.melvimexOutlookConversationExplorerPane.RestoreFromMinimizedState = true;
            this.melvimexOutlookConversationExplorerPane.Splitter = AddinExpress.OL.ADXOlSplitterBehavior.None;
            // 
            // melvimexOutlookConversationInspectorPane
            // 
            this.melvimexOutlookConversationInspectorPane.AlwaysShowHeader = true;
            this.melvimexOutlookConversationInspectorPane.Cached = AddinExpress.OL.ADXOlCachingStrategy.OncePerWindowId;
            this.melvimexOutlookConversationInspectorPane.FormClassName = "Melvimex.OfficePlugin.Addin.OutlookPane.ConversationInspectorPane";
            this.melvimexOutlookConversationInspectorPane.InspectorItemTypes = ((AddinExpress.OL.ADXOlInspectorItemTypes)((AddinExpress.OL.ADXOlInspectorItemTypes.olMail | AddinExpress.OL.ADXOlInspectorItemTypes.olPost)));
            this.melvimexOutlookConversationInspectorPane.InspectorLayout = ((AddinExpress.OL.ADXOlInspectorLayout)((AddinExpress.OL.ADXOlInspectorLayout.Middle7Section | AddinExpress.OL.ADXOlInspectorLayout.RightTop)));
            this.melvimexOutlookConversationInspectorPane.InspectorMode = AddinExpress.OL.ADXOlInspectorMode.Read;
            this.melvimexOutlookConversationInspectorPane.IsHiddenStateAllowed = false;
            this.melvimexOutlookConversationInspectorPane.Splitter = AddinExpress.OL.ADXOlSplitterBehavior.None;
            // 
            // secureEmailNotificationExplorerPane
            // 
            this.secureEmailNotificationExplorerPane.ExplorerAllowedDropRegions = AddinExpress.OL.ADXOlExplorerAllowedDropRegions.erTop;
            this.secureEmailNotificationExplorerPane.ExplorerItemTypes = ((AddinExpress.OL.ADXOlExplorerItemTypes)((AddinExpress.OL.ADXOlExplorerItemTypes.olMail | AddinExpress.OL.ADXOlExplorerItemTypes.olPost)));
            this.secureEmailNotificationExplorerPane.ExplorerLayout = AddinExpress.OL.ADXOlExplorerLayout.TopOfListView;
            this.secureEmailNotificationExplorerPane.FormClassName = "Melvimex.OfficePlugin.Addin.OutlookPane.SecureEmailNotificationExplorerPane";
            this.secureEmailNotificationExplorerPane.InspectorMode = AddinExpress.OL.ADXOlInspectorMode.Read;
            // 
            // secureEmailNotificationInspectorPane
            // 
            this.secureEmailNotificationInspectorPane.FormClassName = "Melvimex.OfficePlugin.Addin.OutlookPane.SecureEmailNotificationInspectorPane";
            this.secureEmailNotificationInspectorPane.InspectorAllowedDropRegions = AddinExpress.OL.ADXOlInspectorAllowedDropRegions.ilTop3Section;
            this.secureEmailNotificationInspectorPane.InspectorItemTypes = ((AddinExpress.OL.ADXOlInspectorItemTypes)((AddinExpress.OL.ADXOlInspectorItemTypes.olMail | AddinExpress.OL.ADXOlInspectorItemTypes.olPost)));
            this.secureEmailNotificationInspectorPane.InspectorLayout = AddinExpress.OL.ADXOlInspectorLayout.RightTop;
            this.secureEmailNotificationInspectorPane.InspectorMode = AddinExpress.OL.ADXOlInspectorMode.Read;
            // 
            // adxOlFormsCollectionItem2
            // 
            this.adxOlFormsCollectionItem2.AlwaysShowHeader = true;
            this.adxOlFormsCollectionItem2.Cached = AddinExpress.OL.ADXOlCachingStrategy.OncePerWindowId;
            this.adxOlFormsCollectionItem2.FormClassName = "Melvimex.OfficePlugin.Addin.OutlookMessageInfoPane";
            this.adxOlFormsCollectionItem2.InspectorAllowedDropRegions = ((AddinExpress.OL.ADXOlInspectorAllowedDropRegions)((AddinExpress.OL.ADXOlInspectorAllowedDropRegions.ilTop3Section | AddinExpress.OL.ADXOlInspectorAllowedDropRegions.ilMiddle3Section)));
            this.adxOlFormsCollectionItem2.InspectorItemTypes = AddinExpress.OL.ADXOlInspectorItemTypes.olMail;
            this.adxOlFormsCollectionItem2.InspectorLayout = AddinExpress.OL.ADXOlInspectorLayout.MiddleTop;
            this.adxOlFormsCollectionItem2.InspectorMode = AddinExpress.OL.ADXOlInspectorMode.Write;
            this.adxOlFormsCollectionItem2.IsHiddenStateAllowed = false;
            this.adxOlFormsCollectionItem2.Splitter = AddinExpress.OL.ADXOlSplitterBehavior.None;
            // 
            // melvimexMainMenu
            // 
            this.melvimexMainMenu.CommandBarName = "Menu Bar";
            this.melvimexMainMenu.CommandBarTag = "a255383c-4391-4222-b8d4-2b0425706395";
            this.melvimexMainMenu.Controls.Add(this.melvimexMenuBar);
            this.melvimexMainMenu.Temporary = true;
            this.melvimexMainMenu.UpdateCounter = 15;
            this.melvimexMainMenu.UseForRibbon = true;
            // 
            // melvimexMenuBar
            // 
            this.melvimexMenuBar.Caption = "Melvimex";
            this.melvimexMenuBar.Controls.Add(this.melvimexMainMenuAbout);
            this.melvimexMenuBar.Controls.Add(this.melvimexMainMenuAccounts);
            this.melvimexMenuBar.Controls.Add(this.melvimexMainMenuHelp);
            this.melvimexMenuBar.Controls.Add(this.melvimexMainMenuTutorial);
            this.melvimexMenuBar.Controls.Add(this.melvimexMainMenuUpdate);
            this.melvimexMenuBar.ControlTag = "0ee43346-d1ef-48bf-9446-58e0998ea2f9";
            this.melvimexMenuBar.Temporary = true;
            this.melvimexMenuBar.UpdateCounter = 5;
            // 
            // melvimexMainMenuAbout
            // 
            this.melvimexMainMenuAbout.Caption = "About";
            this.melvimexMainMenuAbout.ControlTag = "e1238da0-ddb2-470a-aea4-dcef13617bc6";
            this.melvimexMainMenuAbout.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexMainMenuAbout.Temporary = true;
            this.melvimexMainMenuAbout.UpdateCounter = 9;
            this.melvimexMainMenuAbout.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.MelvimexMainMenuAbout_Click);
            // 
            // melvimexMainMenuAccounts
            // 
            this.melvimexMainMenuAccounts.Caption = "Accounts";
            this.melvimexMainMenuAccounts.ControlTag = "cdad9720-ccc7-4387-a4dd-33bf33fbfe4e";
            this.melvimexMainMenuAccounts.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexMainMenuAccounts.Temporary = true;
            this.melvimexMainMenuAccounts.UpdateCounter = 13;
            this.melvimexMainMenuAccounts.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.MelvimexMainMenuManageAccounts_Click);
            // 
            // melvimexMainMenuHelp
            // 
            this.melvimexMainMenuHelp.Caption = "Help";
            this.melvimexMainMenuHelp.ControlTag = "256bfde1-8fb6-4d24-9aa6-85a7394efc3e";
            this.melvimexMainMenuHelp.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexMainMenuHelp.Temporary = true;
            this.melvimexMainMenuHelp.UpdateCounter = 9;
            this.melvimexMainMenuHelp.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.MelvimexMainMenuHelp_Click);
            // 
            // melvimexMainMenuTutorial
            // 
            this.melvimexMainMenuTutorial.Caption = "Tutorial";
            this.melvimexMainMenuTutorial.ControlTag = "7cb1c4f9-9053-4f7d-bca5-f228001bfc3c";
            this.melvimexMainMenuTutorial.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexMainMenuTutorial.Temporary = true;
            this.melvimexMainMenuTutorial.UpdateCounter = 9;
            this.melvimexMainMenuTutorial.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.MelvimexMainMenuTutorial_Click);
            // 
            // melvimexMainMenuUpdate
            // 
            this.melvimexMainMenuUpdate.Caption = "Update";
            this.melvimexMainMenuUpdate.ControlTag = "11a8a4e7-b7f0-4a66-9f3c-7086e7a51a0f";
            this.melvimexMainMenuUpdate.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.melvimexMainMenuUpdate.Temporary = true;
            this.melvimexMainMenuUpdate.UpdateCounter = 9;
            this.melvimexMainMenuUpdate.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.MelvimexMainMenuUpdate_Click);
            // 
            // melvimexSignPane
            // 
            this.melvimexSignPane.FormClassName = "Melvimex.OfficePlugin.Addin.OutlookPane.MelvimexSignPane";
            this.melvimexSignPane.InspectorAllowedDropRegions = AddinExpress.OL.ADXOlInspectorAllowedDropRegions.ilMiddle3Section;
            this.melvimexSignPane.InspectorItemTypes = ((AddinExpress.OL.ADXOlInspectorItemTypes)((AddinExpress.OL.ADXOlInspectorItemTypes.olMail | AddinExpress.OL.ADXOlInspectorItemTypes.olPost)));
            this.melvimexSignPane.InspectorLayout = AddinExpress.OL.ADXOlInspectorLayout.MiddleTop;
            this.melvimexSignPane.InspectorMode = AddinExpress.OL.ADXOlInspectorMode.Write;
            this.melvimexSignPane.RegionBorder = AddinExpress.OL.ADXRegionBorderStyle.ObpBorderNone;
            this.melvimexSignPane.Splitter = AddinExpress.OL.ADXOlSplitterBehavior.None;
            // 
            // melvimexKeyboardShortcut
            // 
            this.melvimexKeyboardShortcut.ShortcutText = "CTRL+SHIFT+B";
            this.melvimexKeyboardShortcut.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.melvimexKeyboardShortcut.Action += new AddinExpress.MSO.ADXAction_EventHandler(this.MelvimexKeyboardShortcut_Action);
            // 
            // AddinModule
            // 
            this.AddinName = "MineNia";
            this.HandleShortcuts = true;
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.AddinInitialize += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinInitialize);
            this.AddinStartupComplete += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinStartupComplete);
            this.AddinFinalize += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinFinalize);
            this.AddinBeginShutdown += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinBeginShutdown);
            this.OnKeyDown += new ADXKeyDown_EventHandler(this.AddinModule_OnKeyDown);
        }
    }
}
