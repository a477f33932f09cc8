/*
 * A Prism event carrying a view name and an optional source; HelpPageService.OnNavigate uses both
 * to pick the default help page.
 */
using Prism.Events;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.Events
{
    internal class ProfilePageNavigationEvent : PubSubEvent<ProfilePageNavigationEventData>
    {
    }

    internal class ProfilePageNavigationEventData
    {
        public SourceSettings Source { get; set; }

        public string ViewName { get; set; }
    }
}
