/*
 * A Prism pub/sub event whose payload is the ApplicationSettings object.
 */
using Prism.Events;
using Melvimex.Synctool.Worker.Common;

namespace Melvimex.Synctool.App.Events
{
    internal class AppSettingsChangedEvent : PubSubEvent<ApplicationSettings>
    {
    }
}
