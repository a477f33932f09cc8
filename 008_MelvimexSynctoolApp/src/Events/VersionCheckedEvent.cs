/*
 * A Prism pub/sub event whose payload is the VersionCheckResult object.
 */
using Prism.Events;
using Melvimex.Synctool.Worker.Target;

namespace Melvimex.Synctool.App.Events
{
    internal class VersionCheckedEvent : PubSubEvent<VersionCheckResult>
    {
    }
}
