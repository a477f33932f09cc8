/*
 * Starts the WPF application through Prism. OnStartup either hands the arguments to silent mode
 * and returns, or lets Prism go on to RegisterTypes and CreateShell. RegisterTypes builds its
 * services by hand and wires them with Initialize calls in dependency order. It then registers the
 * finished instances, so the views and view models resolved later share them. Last, it registers
 * the navigation pages, the SettingDetails ones under the names listed in ViewNames.All.
 */
using System.Windows;
using Prism;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using MahApps.Metro.Controls.Dialogs;
using Melvimex.Synctool.App.Help;
using Melvimex.Synctool.App.Services;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.App.ViewModels;
using Melvimex.Synctool.App.Views;
using Melvimex.Synctool.Worker.Analytics;
using Melvimex.Synctool.Worker.Common;

namespace Melvimex.Synctool.App
{
    /// <summary>
    /// The Synctool's start. With -s (--silent) the profile given with -p is synced without a window and the process
    /// ends with SilentMode's result code; otherwise the services are set up and the main window opens.
    /// </summary>
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Puts the UI thread in a single-threaded apartment, which WPF windows and dialogs
        /// require.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            var app = new App();
            // Loads the markup of App.xaml, so its application resources exist before any window
            // is built.
            app.InitializeComponent();
            // Run returns the code handed to Shutdown.
            return app.Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // The flag counts at any position, so "-p name -s" works as well as "-s -p name".
            if (e.Args.Any(a => a == "-s" || a == "--silent"))
            {
                // Parses the options, syncs and calls Shutdown with the result.
                new SilentMode.SilentMode().Run(e.Args);
                // Returning before base.OnStartup skips Prism's initialization. RegisterTypes and
                // CreateShell then never run, and no window opens in silent mode.
                return;
            }

            base.OnStartup(e);
        }

        protected override Window CreateShell()
        {
            // Called after RegisterTypes, so the main window and its view model get the instances
            // registered there.
            return Container.Resolve<MainWindow>();
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // This one aggregator is handed to the services and also registered, so events the
            // services publish reach view models that take it from the container.
            var eventAggregator = new EventAggregator();

            var logger = new LoggerService();
            // The file only gets entries at Info and above, while the memory logger below also
            // takes Trace.
            logger.AddFileLogger(SyncGlobalConstants.SyncToolLogFilePath, ESyncLogLevel.Info);
            // Kept for the recent logs page.
            logger.AddMemoryLogger(ESyncLogLevel.Trace);

            var appSettings = new AppSettingsService();
            // Initialized before analytics, which reads appSettings.Settings on the next lines.
            appSettings.Initialize(logger, eventAggregator);

            var analytics = new SyncAnalytics();
            analytics.Initialize(appSettings.Settings);

            var progressService = new ProgressService();
            // Needs the logger and the analytics object, both of which are initialized above.
            progressService.Initialize(eventAggregator, logger, analytics);

            var changeTracker = new SettingsChangeTrackerService();
            var settingService = new SyncSettingService();
            var workerService = new WorkerService();
            // The worker first: the setting service takes the worker's SyncWorker.
            workerService.Initialize(logger, analytics, progressService, eventAggregator, settingService, appSettings);
            settingService.Initialize(workerService, eventAggregator, analytics, logger, changeTracker);
            // Initialized last of the three, after the setting service it takes.
            changeTracker.Initialize(eventAggregator, settingService);

            var exportService = new ResourceExportService();
            // Takes the progress service, which is initialized above.
            exportService.Initialize(progressService);

            var helpPages = new HelpPageService();
            // Resolving IRegionManager works here because Prism registers its own required types
            // before it calls RegisterTypes.
            helpPages.Initialize(settingService, appSettings, eventAggregator, Container.Resolve<IRegionManager>(), logger);

            // Registering the already-initialized instances makes each one a singleton: every
            // resolve returns the same object.
            containerRegistry.RegisterInstance<IEventAggregator>(eventAggregator);
            containerRegistry.RegisterInstance<ISyncLogger>(logger);
            // The same logger serves both interfaces, so ISyncLogger and ILoggerService resolve to
            // one object.
            containerRegistry.RegisterInstance<ILoggerService>(logger);
            containerRegistry.RegisterInstance<IAppSettingsService>(appSettings);
            containerRegistry.RegisterInstance<ISyncAnalytics>(analytics);
            containerRegistry.RegisterInstance<IProgressService>(progressService);
            containerRegistry.RegisterInstance<ISettingsChangeTrackerService>(changeTracker);
            containerRegistry.RegisterInstance<ISyncSettingService>(settingService);
            containerRegistry.RegisterInstance<IWorkerService>(workerService);
            containerRegistry.RegisterInstance<IResourceExportService>(exportService);
            containerRegistry.RegisterInstance<IHelpPageService>(helpPages);
            // Built here around MahApps' shared dialog coordinator rather than being initialized
            // like the services above.
            containerRegistry.RegisterInstance<IShowDialogService>(new ShowDialogService(DialogCoordinator.Instance));

            // MainContent and MainOverlay
            containerRegistry.RegisterForNavigation<ProfileSelectorView, ProfileSelectorViewModel>("ProfileSelector");
            containerRegistry.RegisterForNavigation<ProfileOverviewView, ProfileOverviewViewModel>("ProfileOverview");
            containerRegistry.RegisterForNavigation<AboutView, AboutViewModel>("About");
            containerRegistry.RegisterForNavigation<ApplicationSettingsView, ApplicationSettingsViewModel>("ApplicationSettings");
            // EmptyView has no view model to pair with.
            containerRegistry.RegisterForNavigation<EmptyView>("Empty");

            // SettingDetails: the profile pages (ViewNames.All)
            containerRegistry.RegisterForNavigation<DomainFilterView, DomainFilterViewModel>("DomainFilter");
            // These names are the strings in ViewNames.All. If a name changes here but not there,
            // help pages and view models navigating by that string find no page.
            containerRegistry.RegisterForNavigation<EmailreportingView, EmailreportingViewModel>("Emailreporting");
            containerRegistry.RegisterForNavigation<EventloggingView, EventloggingViewModel>("Eventlogging");
            containerRegistry.RegisterForNavigation<ExcelFileSelectionView, ExcelFileSelectionViewModel>("ExcelFileSelection");
            containerRegistry.RegisterForNavigation<ExchangeConnectionView, ExchangeConnectionViewModel>("ExchangeConnection");
            containerRegistry.RegisterForNavigation<ExchangeFilterView, ExchangeFilterViewModel>("ExchangeFilter");
            containerRegistry.RegisterForNavigation<ExchangeGroupsView, ExchangeGroupsViewModel>("ExchangeGroups");
            containerRegistry.RegisterForNavigation<ExchangeUsersView, ExchangeUsersViewModel>("ExchangeUsers");
            containerRegistry.RegisterForNavigation<LDAPConnectionView, LDAPConnectionViewModel>("LDAPConnection");
            containerRegistry.RegisterForNavigation<LDAPFilterView, LDAPFilterViewModel>("LDAPFilter");
            containerRegistry.RegisterForNavigation<LDAPGroupsView, LDAPGroupsViewModel>("LDAPGroups");
            containerRegistry.RegisterForNavigation<LDAPUsersView, LDAPUsersViewModel>("LDAPUsers");
            // The one registration whose navigation name is not its view's name without "View":
            // LDAPOrganizationalUnitsView with OrganizationalUnitsViewModel, under
            // "OrganizationalUnits".
            containerRegistry.RegisterForNavigation<LDAPOrganizationalUnitsView, OrganizationalUnitsViewModel>("OrganizationalUnits");
            containerRegistry.RegisterForNavigation<NetworkProxyView, NetworkProxyViewModel>("NetworkProxy");
            containerRegistry.RegisterForNavigation<PreviewChangesView, PreviewChangesViewModel>("PreviewChanges");
            containerRegistry.RegisterForNavigation<PreviewUpdatesView, PreviewUpdatesViewModel>("PreviewUpdates");
            containerRegistry.RegisterForNavigation<ProfileDetailsView, ProfileDetailsViewModel>("ProfileDetails");
            containerRegistry.RegisterForNavigation<RandomSettingsView, RandomSettingsViewModel>("RandomSettings");
            containerRegistry.RegisterForNavigation<RecentEventsView, RecentEventsViewModel>("RecentEvents");
            containerRegistry.RegisterForNavigation<RecentLogsView, RecentLogsViewModel>("RecentLogs");
            containerRegistry.RegisterForNavigation<ReviewUpdatesView, ReviewUpdatesViewModel>("ReviewUpdates");
            containerRegistry.RegisterForNavigation<SourceView, SourceViewModel>("Source");
            containerRegistry.RegisterForNavigation<SourceDataPreviewView, SourceDataPreviewViewModel>("SourceDataPreview");
            containerRegistry.RegisterForNavigation<SourceMergeView, SourceMergeViewModel>("SourceMerge");
            containerRegistry.RegisterForNavigation<SourcesView, SourcesViewModel>("Sources");
            containerRegistry.RegisterForNavigation<SourcesPreviewView, SourcesPreviewViewModel>("SourcesPreview");
            containerRegistry.RegisterForNavigation<SyncActionsView, SyncActionsViewModel>("SyncActions");
            containerRegistry.RegisterForNavigation<SyncMappingView, SyncMappingViewModel>("SyncMapping");
            containerRegistry.RegisterForNavigation<SynchronizeView, SynchronizeViewModel>("Synchronize");
            containerRegistry.RegisterForNavigation<TargetConnectionView, TargetConnectionViewModel>("TargetConnection");
            containerRegistry.RegisterForNavigation<TargetDataPreviewView, TargetDataPreviewViewModel>("TargetDataPreview");
            containerRegistry.RegisterForNavigation<TargetFilterView, TargetFilterViewModel>("TargetFilter");
        }
    }
}
