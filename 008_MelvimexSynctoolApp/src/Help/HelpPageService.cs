 /*
  * Keeps the help pages and tracks which one is shown while the user moves through the settings
  * views. Initialize must run first: it stores the services that LoadHelpPages and navigation use,
  * and it subscribes OnNavigate to ProfilePageNavigationEvent. LoadHelpPages reads an optional
  * custom JSON file named in the app settings and falls back to the pages embedded in the
  * assembly. OnNavigate picks the default page when a view is shown. NavigateTo sets CurrentPage
  * and asks the region manager to show the page's view in the "SettingDetails" region.
  * OnPreviousClick uses the _previousPages stack to go back.
  */
 using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Melvimex.Synctool.App.Events;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Settings.Current;
using WorkerLinqExtensions = Melvimex.Synctool.Worker.Extensions.LinqExtensions;

namespace Melvimex.Synctool.App.Help
{
    public partial class HelpPageService : BindableBase, IHelpPages, IHelpPageService
    {
        /// <summary>
        /// Matches the JSON layout: a top-level "Pages" object that maps each page key to its page.
        /// </summary>
        private class HelpPages
        {
            public Dictionary<string, HelpPage> Pages { get; set; }
        }

        // The built-in pages: HelpPages.json, embedded in the assembly.
        private static readonly Dictionary<string, HelpPage> _defaultPages = JsonConvert.DeserializeObject<HelpPages>(
            new StreamReader(typeof(HelpPageService).Assembly.GetManifestResourceStream("Melvimex.Synctool.App.Help.HelpPages.json")).ReadToEnd()).Pages;

        private IAppSettingsService _appSettings;

        private HelpPage _currentPage;

        private SourceSettings _currentSource;

        /// <summary>
        /// _currentView and _currentSource record what SettingDetails shows now, so NavigateTo
        /// sends no navigation request when both are unchanged.
        /// </summary>
        private string _currentView;

        private IEventAggregator _eventAggregator;

        private ISyncLogger _logger;

        private IRegionManager _regionManager;

        private ISyncSettingService _settingsService;

        /// <summary>
        /// History of (page, source) pairs; OnPreviousClick pops entries until it finds one that
        /// can still be shown.
        /// </summary>
        private readonly Stack<Tuple<HelpPage, SourceSettings>> _previousPages = new Stack<Tuple<HelpPage, SourceSettings>>();

        /// <summary>
        /// SetProperty raises PropertyChanged only when the value actually changes, which is what
        /// refreshes a bound viewer.
        /// </summary>
        public HelpPage CurrentPage
        {
            get { return _currentPage; }
            set { SetProperty(ref _currentPage, value); }
        }
        /// <summary>
        /// Starts empty; LoadHelpPages replaces it with the custom file's pages or with the
        /// embedded defaults.
        /// </summary>
        private Dictionary<string, HelpPage> _pages = new Dictionary<string, HelpPage>();

        /// <summary>
        /// Check for double defaults and dead link
        /// </summary>
        private List<string> CheckCustomHelp()
        {
            // Returns messages and never throws. A button whose NextSourcePage is ["a","b"], with
            // only "b" missing, reports the whole list: "Target page not found: a, b.".
            var errors = new List<string>();
            WorkerLinqExtensions.ForEach(
                _pages,
                (p) =>
                {
                    // Buttons is null for a page with no buttons, hence the null-conditional call.
                    p.Value.Buttons?.ForEach(b =>
                    {
                        if (b.NextPage != null && !_pages.ContainsKey(b.NextPage))
                        {
                            errors.Add($"Target page not found: {b.NextPage}.");
                        }
                        if (b.NextSourcePage != null && b.NextSourcePage.Any(s => !_pages.ContainsKey(s)))
                        {
                            errors.Add($"Target page not found: {string.Join(", ", b.NextSourcePage)}.");
                        }
                    });
                });

            // Counts defaults per view whatever their SourceType, so two defaults for one view
            // that differ only in SourceType are reported too. Only views listed in ViewNames.All
            // are checked.
            void FindDoubleDefaults(string view)
            {
                if (_pages.Values.Count(p => p.View == view && p.IsDefault) > 1)
                {
                    errors.Add($"Multiple defaults for view: {view}.");
                }
            };

            WorkerLinqExtensions.ForEach(
                ViewNames.All,
                FindDoubleDefaults);

            return errors;
        }

        public void Initialize(
            ISyncSettingService settingsService,
            IAppSettingsService appSettings,
            IEventAggregator eventAggregator,
            IRegionManager regionManager,
            ISyncLogger logger)
        {
            // Must run before LoadHelpPages, which reads _appSettings and _logger.
            _settingsService = settingsService;
            _appSettings = appSettings;
            _eventAggregator = eventAggregator;
            _regionManager = regionManager;
            _logger = logger;
            _eventAggregator.GetEvent<ProfilePageNavigationEvent>().Subscribe(OnNavigate);
        }

        public void LoadHelpPages()
        {
            // An empty or blank path skips the custom file, and the embedded pages are used.
            var path = _appSettings.Settings.HelpPageLocation;
            try
            {
                if (!string.IsNullOrWhiteSpace(path))
                {
                    // File.Exists on a relative path checks the working directory. If nothing is
                    // found there, a path such as "help.json" is looked up in SyncToolAppDataPath
                    // instead. A missing rooted path is left as it is and simply skipped.
                    if (!File.Exists(path) && !Path.IsPathRooted(path))
                    {
                        path = Path.Combine(SyncGlobalConstants.SyncToolAppDataPath, path);
                    }
                    if (File.Exists(path))
                    {
                        var json = File.ReadAllText(path, Encoding.UTF8);
                        var result = JsonConvert.DeserializeObject<HelpPages>(json);
                        // Invalid JSON throws before this assignment and is logged below. JSON
                        // with no "Pages" leaves _pages null, and the fallback check below catches
                        // that.
                        _pages = result.Pages;
                        var errors = CheckCustomHelp();

                        // Link and default errors only produce a dialog; the custom pages stay
                        // loaded.
                        if (errors.Any())
                        {
                            var dialogService = ContainerLocator.Container.Resolve<IShowDialogService>();
                            dialogService.ShowDialog("Load help Error", $"Errors while loading help:\n\t{errors.Stringify("\n\t")}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError($"Unable to load help pages at {path}", ex, ESyncLogLevel.Error);
            }
            // Also covers a custom file whose Pages is empty, so the viewer always has pages to
            // show.
            if (_pages == null || _pages.Count == 0)
            {
                _pages = _defaultPages;
            }
        }

        public void OnPreviousClick()
        {
            // The entry that is popped is not pushed back. An entry for a source view is thrown
            // away when its source is no longer in the current settings' Sources. If the stack
            // runs out with no match, nothing changes.
            while (_previousPages.Any())
            {
                var (page, source) = _previousPages.Pop();
                if (!ViewNames.SourceViews.Contains(page.View) || _settingsService.Current.Sources.Contains(source))
                {
                    NavigateTo(page, source);
                    break;
                }
            }
        }

        private void NavigateTo(HelpPage page, SourceSettings source)
        {
            // Set even when page is null, which clears the viewer.
            CurrentPage = page;
            if (page != null)
            {
                // Source is compared with !=; when the view and source are both unchanged, no
                // navigation request goes to the region.
                if (page.View != _currentView
                    || source != _currentSource)
                {
                    _currentSource = source;
                    _currentView = page.View;
                    if (ViewNames.SourceViews.Contains(page.View))
                    {
                        // Source views get the source as the "source" navigation parameter so the
                        // view can show that source.
                        var Parameters = new NavigationParameters();
                        Parameters.Add("source", source);
                        _regionManager.RequestNavigate("SettingDetails", page.View, Parameters);
                    }
                    else
                        _regionManager.RequestNavigate("SettingDetails", page.View);
                }
            }
        }

        private void OnNavigate(ProfilePageNavigationEventData eventData)
        {
            // Unlike NavigateTo, this only records the view and source: it sends no region
            // navigation and pushes no history. For a view with a source of type T, the first
            // default page for that view whose SourceType is T or null wins.
            _currentView = eventData.ViewName;
            _currentSource = eventData.Source;
            // Picks the default page for the view. With a source, the page's SourceType must
            // match or be unset (any source, as for help buttons). CurrentPage becomes null if
            // nothing matches.
            var entry = _pages.Values.FirstOrDefault(p =>
                (p.View == _currentView)
                    && (_currentSource == null || p.SourceType == null || p.SourceType == _currentSource.SettingsType)
                    && p.IsDefault);
            CurrentPage = entry;
        }
    }
}
