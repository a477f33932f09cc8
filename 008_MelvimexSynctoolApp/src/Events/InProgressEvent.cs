/*
 * A Prism pub/sub event that carries a single bool flag to subscribers.
 */
using Prism.Events;

namespace Melvimex.Synctool.App.Events
{
    internal class InProgressEvent : PubSubEvent<bool>
    {
    }
}
