using System;
using System.Linq;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.Help
{
    public partial class HelpPageService
    {
        /// <summary>
        /// Follows a help button: to the page named in NextPage, or else to a source page. For a source page the
        /// source is picked by NextSourceSelector (the first, the last, or the one after the current source), and
        /// the page is the one in NextSourcePage whose SourceType is that source's type. The page left is kept for
        /// OnPreviousClick. Nothing happens when no page or source fits.
        /// </summary>
        public void OnButtonClick(HelpButton button)
        {
            HelpPage page = null;
            SourceSettings source = null;

            if (button.NextPage != null)
            {
                _pages.TryGetValue(button.NextPage, out page);
                // A source page named directly stays with the current source.
                source = page != null && ViewNames.SourceViews.Contains(page.View) ? _currentSource : null;
            }
            else if (button.NextSourcePage != null)
            {
                var sources = _settingsService.Current.Sources;
                switch (button.NextSourceSelector)
                {
                    case ENextSource.First:
                        source = sources.FirstOrDefault();
                        break;
                    case ENextSource.Last:
                        source = sources.LastOrDefault();
                        break;
                    case ENextSource.Next:
                        source = sources.ElementAtOrDefault(sources.IndexOf(_currentSource) + 1);
                        break;
                }

                if (source != null)
                {
                    page = button.NextSourcePage
                        .Where(_pages.ContainsKey)
                        .Select(key => _pages[key])
                        .FirstOrDefault(p => p.SourceType == null || p.SourceType == source.SettingsType);
                }
            }

            if (page == null)
            {
                return;
            }

            _previousPages.Push(Tuple.Create(CurrentPage, _currentSource));
            NavigateTo(page, source);
        }
    }
}
