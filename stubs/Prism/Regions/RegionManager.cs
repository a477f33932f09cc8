// Stand-in for Prism's regions in Prism.Regions (no registry serves them here), written from the Synctool app's
// callers: named regions (a ContentControl marked with RegionManager.RegionName, gone with it), RequestNavigate
// showing the page registered under a name, the pages' navigation callbacks, the Navigated event and a back journal.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;

namespace Prism.Regions
{
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        void RequestNavigate(string regionName, string source);

        /// <summary>
        /// This stub offers only these string overloads and gives no NavigationResult callback, so
        /// a caller cannot learn whether a navigation went through, unlike Prism's overloads that
        /// take a Uri and a completion callback.
        /// </summary>
        void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters);
    }

    public interface IRegionCollection
    {
        IRegion this[string regionName] { get; }

        bool ContainsRegionWithName(string regionName);

        void Add(IRegion region);
    }

    public interface IRegion
    {
        string Name { get; }

        IRegionNavigationService NavigationService { get; }

        object ActiveView { get; }
    }

    public interface IRegionNavigationService
    {
        IRegion Region { get; }

        IRegionNavigationJournal Journal { get; }

        /// <summary>
        /// Prism's navigation service also raises Navigating and NavigationFailed; this stub raises
        /// only Navigated.
        /// </summary>
        event EventHandler<RegionNavigationEventArgs> Navigated;

        void RequestNavigate(Uri target, NavigationParameters navigationParameters);
    }

    public interface IRegionNavigationJournalEntry
    {
        Uri Uri { get; }

        NavigationParameters Parameters { get; }
    }

    /// <summary>
    /// This stub's journal only goes back, whereas Prism's journal can also go forward and be
    /// cleared.
    /// </summary>
    public interface IRegionNavigationJournal
    {
        IRegionNavigationJournalEntry CurrentEntry { get; }

        bool CanGoBack { get; }

        void GoBack();
    }

    public class RegionManager : IRegionManager
    {
        /// <summary>
        /// Set in XAML on a ContentControl: the control becomes the region of that name in the app's region manager.
        /// </summary>
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        public static string GetRegionName(DependencyObject element) => (string)element.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject element, string value) => element.SetValue(RegionNameProperty, value);

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is string name && d is ContentControl host
                && ContainerLocator.Container?.Resolve<IRegionManager>() is IRegionManager manager)
            {
                if (manager.Regions.ContainsRegionWithName(name) && ((Region)manager.Regions[name]).Host == null)
                    ((Region)manager.Regions[name]).Host = host;
                else
                    manager.Regions.Add(new Region(name, ContainerLocator.Container) { Host = host });
                host.Unloaded += (s, _) =>
                {
                    // A region goes with its host, so that its pages are not shown again in a later host of that name.
                    if (manager.Regions.ContainsRegionWithName(name) && ReferenceEquals(((Region)manager.Regions[name]).Host, host))
                        ((RegionCollection)manager.Regions).Remove(name);
                };
            }
        }

        private readonly IContainerProvider _container;

        public RegionManager(IContainerProvider container)
        {
            _container = container;
            Regions = new RegionCollection();
        }

        public IRegionCollection Regions { get; }

        public void RequestNavigate(string regionName, string source) => RequestNavigate(regionName, source, null);

        /// <summary>
        /// A region not yet in the window is created without a host; its pages are still built and called.
        /// </summary>
        public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters)
        {
            // A name with no region yet gets a new region without a host here, whereas Prism's
            // RequestNavigate does not create a region that is not registered.
            if (!Regions.ContainsRegionWithName(regionName))
                Regions.Add(new Region(regionName, _container));
            Regions[regionName].NavigationService.RequestNavigate(new Uri(source, UriKind.RelativeOrAbsolute), navigationParameters);
        }

        private sealed class RegionCollection : IRegionCollection
        {
            private readonly Dictionary<string, IRegion> _regions = new Dictionary<string, IRegion>();

            public IRegion this[string regionName] => _regions.TryGetValue(regionName, out var region)
                ? region
                : throw new KeyNotFoundException($"There is no region named '{regionName}'.");

            public bool ContainsRegionWithName(string regionName) => _regions.ContainsKey(regionName);

            /// <summary>
            /// A region whose name is already registered replaces the earlier one here, whereas
            /// Prism's region collection throws an ArgumentException on a duplicate name.
            /// </summary>
            public void Add(IRegion region) => _regions[region.Name] = region;

            internal void Remove(string regionName) => _regions.Remove(regionName);
        }
    }

    public class Region : IRegion
    {
        private readonly List<KeyValuePair<string, object>> _views = new List<KeyValuePair<string, object>>();
        private object _activeView;

        public Region(string name, IContainerProvider container)
        {
            Name = name;
            NavigationService = new RegionNavigationService(this, container);
        }

        public string Name { get; }

        public IRegionNavigationService NavigationService { get; }

        /// <summary>
        /// The ContentControl that shows the active page; may be null. Typed object so that regions and navigation
        /// run without WPF (under Mono) when no control hosts them.
        /// </summary>
        public object Host { get; set; }

        public object ActiveView => _activeView;

        internal IEnumerable<KeyValuePair<string, object>> Views => _views.ToList();

        internal void Activate(string name, object view)
        {
            if (!_views.Any(v => ReferenceEquals(v.Value, view)))
                _views.Add(new KeyValuePair<string, object>(name, view));
            _activeView = view;
            if (Host != null)
                ShowIn(Host, view);
        }

        private static void ShowIn(object host, object view)
        {
            ((ContentControl)host).Content = view;
        }

        internal void Remove(object view)
        {
            _views.RemoveAll(v => ReferenceEquals(v.Value, view));
        }
    }

    public class RegionNavigationService : IRegionNavigationService
    {
        private readonly IContainerProvider _container;
        private readonly RegionNavigationJournal _journal;

        public RegionNavigationService(Region region, IContainerProvider container)
        {
            Region = region;
            _container = container;
            _journal = new RegionNavigationJournal(this);
        }

        public IRegion Region { get; }

        public IRegionNavigationJournal Journal => _journal;

        public event EventHandler<RegionNavigationEventArgs> Navigated;

        public void RequestNavigate(Uri target, NavigationParameters navigationParameters)
            => Navigate(target, navigationParameters, context => _journal.Record(new JournalEntry(target, context.Parameters)));

        /// <summary>
        /// Asks the current page (and its DataContext) to confirm, tells it it is left, picks an existing page of that
        /// name that wants to be reused or builds a new one, records the journal, and tells the new page.
        /// </summary>
        internal void Navigate(Uri target, NavigationParameters parameters, Action<NavigationContext> updateJournal)
        {
            var region = (Region)Region;
            var context = new NavigationContext(this, target, parameters);
            var current = region.ActiveView;

            var confirming = Participants(current).OfType<IConfirmNavigationRequest>().ToList();
            ConfirmEach(confirming, 0, context, () =>
            {
                foreach (var aware in Participants(current).OfType<INavigationAware>())
                    aware.OnNavigatedFrom(context);

                var name = target.OriginalString;
                var view = region.Views
                    .Where(v => v.Key == name)
                    .Select(v => v.Value)
                    .FirstOrDefault(v => Participants(v).OfType<INavigationAware>().All(a => a.IsNavigationTarget(context)))
                    ?? _container.Resolve(typeof(object), name);

                if (current != null && !ReferenceEquals(current, view)
                    && Participants(current).OfType<IRegionMemberLifetime>().Any(l => !l.KeepAlive))
                    region.Remove(current);

                region.Activate(name, view);
                updateJournal(context);

                foreach (var aware in Participants(view).OfType<INavigationAware>())
                    aware.OnNavigatedTo(context);

                Navigated?.Invoke(this, new RegionNavigationEventArgs(context));
            });
        }

        private static void ConfirmEach(List<IConfirmNavigationRequest> confirming, int index, NavigationContext context, Action proceed)
        {
            if (index == confirming.Count)
            {
                proceed();
                return;
            }
            confirming[index].ConfirmNavigationRequest(context, ok =>
            {
                if (ok)
                    ConfirmEach(confirming, index + 1, context, proceed);
            });
        }

        /// <summary>
        /// The page and its DataContext (read by name, so that this runs without WPF).
        /// </summary>
        private static IEnumerable<object> Participants(object view)
        {
            if (view == null)
                yield break;
            yield return view;
            var dataContext = view.GetType().GetProperty("DataContext")?.GetValue(view);
            if (dataContext != null && !ReferenceEquals(dataContext, view))
                yield return dataContext;
        }

        private sealed class JournalEntry : IRegionNavigationJournalEntry
        {
            public JournalEntry(Uri uri, NavigationParameters parameters)
            {
                Uri = uri;
                Parameters = parameters;
            }

            public Uri Uri { get; }

            public NavigationParameters Parameters { get; }
        }

        private sealed class RegionNavigationJournal : IRegionNavigationJournal
        {
            private readonly RegionNavigationService _service;
            private readonly Stack<IRegionNavigationJournalEntry> _back = new Stack<IRegionNavigationJournalEntry>();

            public RegionNavigationJournal(RegionNavigationService service)
            {
                _service = service;
            }

            public IRegionNavigationJournalEntry CurrentEntry { get; private set; }

            public bool CanGoBack => _back.Count > 0;

            internal void Record(IRegionNavigationJournalEntry entry)
            {
                if (CurrentEntry != null)
                    _back.Push(CurrentEntry);
                CurrentEntry = entry;
            }

            /// <summary>
            /// Shows the previous page again with its parameters; does nothing at the first page.
            /// </summary>
            public void GoBack()
            {
                if (!CanGoBack)
                    return;
                var previous = _back.Peek();
                _service.Navigate(previous.Uri, previous.Parameters, _ => CurrentEntry = _back.Pop());
            }
        }
    }
}
