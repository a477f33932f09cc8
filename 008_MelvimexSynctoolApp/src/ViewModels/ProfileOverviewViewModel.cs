/*
 * Drives the profile editing screen: it tracks which settings page and which source are open in
 * the "SettingDetails" region, and keeps a validation summary for every page. The constructor
 * takes the current profile from the settings service and subscribes to aggregator events that
 * refresh the profile, the busy flag, the unsaved flag and the validation summary. When the view
 * loads, it hooks the region's Navigated event and opens "Synchronize", so that each later
 * navigation updates CurrentView and CurrentSource and publishes a ProfilePageNavigationEvent.
 * SetViewStates turns the change tracker's per-property validation results into one result per
 * (page, source) pair, using a static map from pages to property paths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using MahApps.Metro.Controls.Dialogs;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.App.Events;
using Melvimex.Synctool.App.Help;
using Melvimex.Synctool.App.Services;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.App.Views.Interfaces;
using Melvimex.Synctool.Worker.Extensions;
using Prism.Ioc;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class ProfileOverviewViewModel : ViewModelBase, IOnViewLoaded
    {
        private readonly ISettingsChangeTrackerService _changeTrackerService;
        private readonly IShowDialogService _dialogService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IRegionManager _regionManager;
        private readonly ISyncSettingService _settingService;
        private string _currentView = "Synchronize";
        private SourceSettings _currentSource;
        private bool _inProgress;
        private DelegateCommand _navigateBackCommand;
        private DelegateCommand<string> _profilePageCommand;
        private DelegateCommand<object[]> _profileSourcePageCommand;
        private DelegateCommand _saveProfileCommand;
        private bool _settingsUnsaved;
        private DelegateCommand _switchProfileCommand;
        private SyncSettings _syncSettings;

        /// <summary>
        /// Keyed by (page name, source); a null source stands for the profile-level entry of a
        /// page. Tuple keys compare by their items, so a fresh Tuple.Create(name, source) finds an
        /// existing entry.
        /// </summary>
        private Dictionary<Tuple<string, SourceSettings>, ValidationResult> _viewStates = new Dictionary<Tuple<string, SourceSettings>, ValidationResult>();

        /// <summary>
        /// Associates a view name with a set of SettingsBase properties that require validation.
        /// </summary>
        private static readonly Dictionary<string, List<string>> _viewPropertyMap = new()
        {
            { "DomainFilter", new() { nameof(SyncSettings.ApplyEmailFilter), nameof(SyncSettings.EmailFilterText) } },
            { "Emailreporting", new() },
            { "Eventlogging", new() { nameof(ReportingSettings.FileReportLocation), nameof(ReportingSettings.SummaryFileLocation) } },
            { "ExcelFileSelection", new() {$"{nameof(SourceSettings.ExcelSyncSettings)}.{nameof(ExcelSyncSettings.ExcelFilePath)}" }  },
            { "ExchangeConnection", new() {
                $"{nameof(SourceSettings.ExchangeSettings)}.{nameof(ExchangeSettings.ExchangeAdminUserPassword)}",
                $"{nameof(SourceSettings.ExchangeSettings)}.{nameof(ExchangeSettings.ExchangeAdminUserName)}",
                $"{nameof(SourceSettings.ExchangeSettings)}.{nameof(ExchangeSettings.ExchangeServerLocation)}",
                $"{nameof(SourceSettings.ExchangeSettings)}.{nameof(ExchangeSettings.ExchangeCertificatePassword)}",
                $"{nameof(SourceSettings.ExchangeSettings)}.{nameof(ExchangeSettings.ExchangeCertificateLocation)}",
                $"{nameof(SourceSettings.ExchangeSettings)}.{nameof(ExchangeSettings.ExchangeApplicationId)}",
                $"{nameof(SourceSettings.ExchangeSettings)}.{nameof(ExchangeSettings.ExchangeOrganization)}",
            }},
            { "ExchangeFilter", new() {
                $"{nameof(SourceSettings.ExchangeSettings)}.{nameof(ExchangeSettings.ApplyFilter)}",
                $"{nameof(SourceSettings.ExchangeSettings)}.{nameof(ExchangeSettings.FilterText)}"
            }},
            { "ExchangeGroups", new() {
                $"{nameof(SourceSettings.ExchangeSettings)}.{nameof(ExchangeSettings.GetGroups)}",
                $"{nameof(SourceSettings.ExchangeSettings)}.{nameof(ExchangeSettings.BoxTypesToSync)}",
                $"{nameof(SourceSettings.ExchangeSyncVariables)}.{nameof(ExchangeSyncVariables.GroupInternalIdVariable)}",
                $"{nameof(SourceSettings.ExchangeSyncVariables)}.{nameof(ExchangeSyncVariables.GroupEmailAddressVariable)}",
                $"{nameof(SourceSettings.ExchangeSyncVariables)}.{nameof(ExchangeSyncVariables.GroupNameVariable)}"
            }},
            { "ExchangeUsers", new() {
                $"{nameof(SourceSettings.ExchangeSettings)}.{nameof(ExchangeSettings.GetUsers)}",
                $"{nameof(SourceSettings.ExchangeSettings)}.{nameof(ExchangeSettings.UserBoxTypesToSync)}",
                $"{nameof(SourceSettings.ExchangeSyncVariables)}.{nameof(ExchangeSyncVariables.UserEmailAddressVariable)}",
                $"{nameof(SourceSettings.ExchangeSyncVariables)}.{nameof(ExchangeSyncVariables.UserMelvimexAccountKeyVariable)}",
                $"{nameof(SourceSettings.ExchangeSyncVariables)}.{nameof(ExchangeSyncVariables.UserInternalIdVariable)}",
                $"{nameof(SourceSettings.ExchangeSyncVariables)}.{nameof(ExchangeSyncVariables.UserNameVariable)}"
            }},
            { "LDAPConnection", new ()
            {
                $"{nameof(SourceSettings.LdapSyncSettings)}.{nameof(LdapSyncSettings.LdapServerLocation)}",
                $"{nameof(SourceSettings.LdapSyncSettings)}.{nameof(LdapSyncSettings.LdapAdminPassword)}",
                $"{nameof(SourceSettings.LdapSyncSettings)}.{nameof(LdapSyncSettings.LdapServerPort)}",
                $"{nameof(SourceSettings.LdapSyncSettings)}.{nameof(LdapSyncSettings.LdapAdminUserSn)}"
            }},
            { "LDAPFilter", new()
            {
                $"{nameof(SourceSettings.LdapSyncVariables)}.{nameof(LdapSyncVariables.ApplyFilter)}",
                $"{nameof(SourceSettings.LdapSyncVariables)}.{nameof(LdapSyncVariables.FilterText)}"
            }},
            { "LDAPGroups", new()
            {
                $"{nameof(SourceSettings.LdapSyncVariables)}.{nameof(LdapSyncVariables.GroupEmailAddressLdapVariable)}",
                $"{nameof(SourceSettings.LdapSyncVariables)}.{nameof(LdapSyncVariables.GetGroups)}",
            }},
            { "LDAPUsers", new()
            {
                $"{nameof(SourceSettings.LdapSyncVariables)}.{nameof(LdapSyncVariables.EmailAddressLdapVariable)}"
            }},
            { "NetworkProxy", new ()
            {
                $"{nameof(SyncSettings.ProxySettings)}.{nameof(ProxySettings.UseProxy)}",
                $"{nameof(SyncSettings.ProxySettings)}.{nameof(ProxySettings.UseAnonymousProxy)}",
                $"{nameof(SyncSettings.ProxySettings)}.{nameof(ProxySettings.ProxyAddress)}",
                $"{nameof(SyncSettings.ProxySettings)}.{nameof(ProxySettings.ProxyPort)}",
                $"{nameof(SyncSettings.ProxySettings)}.{nameof(ProxySettings.ProxyUsername)}",
                $"{nameof(SyncSettings.ProxySettings)}.{nameof(ProxySettings.ProxyPassword)}"
            } },
            { "OrganizationalUnits", new()
            {
                "OrgUnitSelectionMode",
                "CustomOrgUnitName"
            }},
            { "ProfileDetails", new() { nameof(SyncSettings.ProfileName), nameof(SyncSettings.ProfileDescription) } },
            { "Source", new() { "Source.Name", "Source.Description" } },
            { "SourceMerge", new() { "Source.SourceMergeStrategy" } },
            { "Sources", new() { nameof(SyncSettings.Sources) } },
            { "SyncActions", new () { nameof(SyncSettings.UpdateSettings) } },
            { "SyncMapping", new () { nameof(SyncSettings.SourceTargetMapFile) } },                 
            { "TargetConnection", new() { 
                $"{nameof(SyncSettings.ApiSettings)}.{nameof(ApiSettings.ApiKey)}",
                $"{nameof(SyncSettings.ApiSettings)}.{nameof(ApiSettings.ApiURI)}",
            }},
            { "TargetFilter", new() { 
                $"{nameof(SyncSettings.ApiSettings)}.{nameof(ApiSettings.ApplyFilter)}",
                nameof(ApiSettings.FilterVariable),
                $"{nameof(SyncSettings.ApiSettings)}.{nameof(ApiSettings.FilterText)}",
                $"{nameof(SyncSettings.ApiSettings)}.{nameof(ApiSettings.AsPositiveFilter)}",
            } }
        };

        /// <summary>
        /// Settings must be set before SetViewStates runs, because SetViewStates reads
        /// Settings.Sources. The current profile from the service therefore must not be null and
        /// must have a Sources collection.
        /// </summary>
        public ProfileOverviewViewModel(ISyncSettingService settingService,
                                        IRegionManager regionManager,
                                        IEventAggregator eventAggregator, IShowDialogService dialogService,
                                        IHelpPageService helpPageService,
                                        ISettingsChangeTrackerService changeTrackerService)
        {
            _settingService = settingService;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _dialogService = dialogService;
            _changeTrackerService = changeTrackerService;
            Settings = _settingService.Current;
            HelpPages = helpPageService;
            // The filter s == _syncSettings lets through only events about the profile this view
            // model holds. Passing false subscribes weakly, so the aggregator does not keep this
            // instance alive.
            _eventAggregator.GetEvent<CurrentSettingsChangedEvent>().Subscribe(SettingsChanged, ThreadOption.UIThread, false, s => s == _syncSettings);
            _eventAggregator.GetEvent<InProgressEvent>().Subscribe(s => InProgress = s, ThreadOption.UIThread);
            // The event payload is only used by the filter. The flag itself is re-read from the
            // change tracker, so it reflects the tracker's state and not the event.
            _eventAggregator.GetEvent<SettingsUnsavedEvent>().Subscribe(s => SettingsUnsaved = _changeTrackerService.CurrentSettingChanged, ThreadOption.UIThread, false, s => s == _syncSettings);
            _eventAggregator.GetEvent<SettingsValidationChangedEvent>().Subscribe(s => SetViewStates(), ThreadOption.UIThread);
            // Builds the first summary so that bindings have entries before any
            // SettingsValidationChangedEvent arrives.
            SetViewStates();
        }

        /// <summary>
        /// Changes only when a navigation carries a "source" parameter, so it keeps the last source
        /// while profile-level pages are shown.
        /// </summary>
        public SourceSettings CurrentSource
        {
            get => _currentSource;
            set => SetProperty(ref _currentSource, value);
        }

        public string CurrentView
        {
            get => _currentView;
            set => SetProperty(ref _currentView, value);
        }

        public IHelpPages HelpPages { get; set; }

        public bool InProgress
        {
            get => _inProgress;
            set => SetProperty(ref _inProgress, value);
        }
        /// <summary>
        /// Each command is created on first access and then reused, so bindings always receive the
        /// same instance.
        /// </summary>
        public DelegateCommand NavigateBackCommand => _navigateBackCommand ??= new DelegateCommand(NavigateBack);

        public DelegateCommand<string> ProfilePageCommand
        {
            get => _profilePageCommand ??= new DelegateCommand<string>(ProfilePage);
        }

        public DelegateCommand<object[]> ProfileSourcePageCommand
        {
            get => _profileSourcePageCommand ??= new DelegateCommand<Object[]>(ProfileSourcePage);
        }

        public DelegateCommand SaveProfileCommand => _saveProfileCommand ??= new DelegateCommand(SaveProfile);

        public SyncSettings Settings
        {
            get => _syncSettings;
            set => SetProperty(ref _syncSettings, value);
        }

        public bool SettingsUnsaved
        {
            get => _settingsUnsaved;
            set => SetProperty(ref _settingsUnsaved, value);
        }

        public DelegateCommand SwitchProfileCommand => _switchProfileCommand ??= new (SwitchProfile);

        public Dictionary<Tuple<string, SourceSettings>, ValidationResult> ViewStates
        {
            get => _viewStates;
            set => SetProperty(ref _viewStates, value);
        }

        /// <summary>
        /// Steps back through the navigation journal of the "SettingDetails" region, not the main
        /// content region.
        /// </summary>
        private void NavigateBack()
        {
            _regionManager.Regions["SettingDetails"].NavigationService.Journal.GoBack();
        }

        /// <summary>
        /// Handles every completed navigation in "SettingDetails", once OnViewLoaded has attached
        /// it.
        /// </summary>
        private void NavigationService_Navigated(object sender, RegionNavigationEventArgs e)
        {
            // The URI string is the requested view name, for example "Synchronize" or an entry of
            // the page map.
            CurrentView = e.Uri.ToString();

            if (e.NavigationContext.Parameters.TryGetValue("source", out SourceSettings source))
            {
                CurrentSource = source;
            }

            // When no "source" parameter was passed, TryGetValue leaves source as null, so the
            // event reports a null source even though CurrentSource still holds the previous one.
            _eventAggregator.GetEvent<ProfilePageNavigationEvent>().Publish(
                new ProfilePageNavigationEventData
                { ViewName = CurrentView, Source = source }
                );
        }

        private void ProfilePage(string viewName)
        {
            _regionManager.RequestNavigate("SettingDetails", viewName);
        }

        /// <summary>
        /// Expects an array of [view name, SourceSettings]. ElementAtOrDefault returns null for a
        /// short array, so a missing or wrongly typed element means no navigation happens.
        /// </summary>
        private void ProfileSourcePage(Object[] parameters)
        {
            if (parameters.ElementAtOrDefault(0) is string viewName)
            {
                if (parameters.ElementAtOrDefault(1) is SourceSettings source)
                {
                    // The target page reads this value under the "source" key, and
                    // NavigationService_Navigated reads it the same way.
                    var response = new NavigationParameters { { "source", source } };
                    _regionManager.RequestNavigate("SettingDetails", viewName, response);
                }
            }
        }
        
        /// <summary>
        /// The handler is attached before the first navigation so that the initial "Synchronize"
        /// page also sets CurrentView and publishes the navigation event.
        /// </summary>
        void IOnViewLoaded.OnViewLoaded()
        {
            _regionManager.Regions["SettingDetails"].NavigationService.Navigated += NavigationService_Navigated;
            ProfilePage("Synchronize");
        }

        void IOnViewLoaded.OnViewUnLoaded()
        {
            // The region may already be gone when the view unloads, so it is looked up by name
            // before the handler is detached.
            if (_regionManager.Regions.ContainsRegionWithName("SettingDetails"))
            {
                _regionManager.Regions["SettingDetails"].NavigationService.Navigated -= NavigationService_Navigated;
            }
        }

        /// <summary>
        /// Writes the shown profile back to the path it was loaded from.
        /// </summary>
        private void SaveProfile()
        {
            _settingService.SaveSettings(Settings, Settings.CurrentPath);
        }

        /// <summary>
        /// The filter only passes the instance already held, so assigning it directly would not
        /// count as a change to an equality-checking setter. Going through null raises two
        /// notifications, which makes bindings re-read the whole object.
        /// </summary>
        private void SettingsChanged(SyncSettings settings)
        {
            Settings = null;
            Settings = settings;
        }

        /// <summary>
        /// Builds a new dictionary and swaps it in, so one change notification covers every entry.
        /// For each of the 22 page entries it adds one key with a null source and one key per
        /// source. With 2 sources that gives 22 × 3 = 66 entries.
        /// </summary>
        private void SetViewStates()
        {
            var viewStates = new Dictionary<Tuple<string, SourceSettings>, ValidationResult>();
            foreach (var entry in _viewPropertyMap)
            {
                var viewName = entry.Key;
                var props = entry.Value;
                // Prepend(null) adds the profile-level pass in front of the real sources, and that
                // pass is stored under a null key.
                foreach (var source in Settings.Sources.Prepend(null))
                {
                    // Looks up each property path paired with the source, drops paths that have no
                    // result, sorts the rest by State and folds them with Merge, starting from an
                    // OK result. A page with no paths or no stored results, such as
                    // "Emailreporting", ends up with just the OK seed.
                    var validation = props
                                     .Select(k => Tuple.Create(k, source))
                                     .Select(p => _changeTrackerService.Validation.Get(p))
                                     .WhereNotNull()
                                     .OrderBy(k => k.State)
                                     .Aggregate(new ValidationResult { State = EValidationState.OK }, (a, b) => a.Merge(b));

                    viewStates[Tuple.Create(viewName, source)] = validation;
                }
            }
            ViewStates = viewStates;
        }
        /// <summary>
        /// Runs as async void from a command, so exceptions after the await are not returned to the
        /// caller.
        /// </summary>
        private async void SwitchProfile()
        {
            if (_changeTrackerService.CheckCurrentSettingChanged())
            {
                // Cancelling the dialog is mapped to Negative, so it behaves like the negative
                // button and aborts the switch. The auxiliary "Don't save" button falls through to
                // the last branch.
                MessageDialogResult result = await _dialogService.ShowDialog(title: "Settings not saved", "Current settings profile is not saved, save it now?", MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary, new MetroDialogSettings { AffirmativeButtonText = "Save now", FirstAuxiliaryButtonText = "Don't save", DialogResultOnCancel = MessageDialogResult.Negative });
                if (result == MessageDialogResult.Affirmative)
                {
                    // Saves the service's current profile, which is the instance this view model
                    // holds because of the event filters.
                    _settingService.SaveSettings(_settingService.Current, _settingService.Current.CurrentPath);
                }
                else if (result == MessageDialogResult.Negative)
                {
                    return;
                }
                else
                {
                    // Reached for the "Don't save" choice: the tracked changes are discarded, then
                    // navigation continues.
                    _changeTrackerService.UnSaveChanges();
                }
            }

            // Reached when nothing is unsaved, after saving, or after discarding. It leaves the
            // overview and shows the profile list in the "MainContent" region.
            _regionManager.RequestNavigate("MainContent", "ProfileSelector");
        }
    }
}
