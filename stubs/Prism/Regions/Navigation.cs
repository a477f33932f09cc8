// Stand-in for Prism's navigation types in Prism.Regions (no registry serves them here), written from the Synctool
// view models: the parameters handed to a page, the context of one navigation, and the interfaces pages implement.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Prism.Regions
{
    public class NavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public void Add(string key, object value)
        {
            _entries.Add(new KeyValuePair<string, object>(key, value));
        }

        /// <summary>
        /// The first value under key, or default(T) when there is none or it is no T.
        /// </summary>
        public T GetValue<T>(string key)
        {
            return TryGetValue(key, out T value) ? value : default;
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (var entry in _entries)
            {
                if (entry.Key == key && entry.Value is T typed)
                {
                    value = typed;
                    return true;
                }
            }
            value = default;
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class NavigationContext
    {
        public NavigationContext(IRegionNavigationService navigationService, Uri uri, NavigationParameters parameters)
        {
            NavigationService = navigationService;
            Uri = uri;
            Parameters = parameters ?? new NavigationParameters();
        }

        public IRegionNavigationService NavigationService { get; }

        public Uri Uri { get; }

        public NavigationParameters Parameters { get; }
    }

    public interface INavigationAware
    {
        /// <summary>
        /// True when this existing page should be shown again instead of a new one.
        /// </summary>
        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedTo(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public interface IConfirmNavigationRequest : INavigationAware
    {
        /// <summary>
        /// Asked before leaving the current page; continuationCallback(false) cancels the navigation.
        /// </summary>
        void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback);
    }

    public interface IRegionMemberLifetime
    {
        /// <summary>
        /// False removes the page from its region when another page is shown.
        /// </summary>
        bool KeepAlive { get; }
    }

    public class RegionNavigationEventArgs : EventArgs
    {
        public RegionNavigationEventArgs(NavigationContext navigationContext)
        {
            NavigationContext = navigationContext;
        }

        public NavigationContext NavigationContext { get; }

        public Uri Uri => NavigationContext.Uri;
    }
}
