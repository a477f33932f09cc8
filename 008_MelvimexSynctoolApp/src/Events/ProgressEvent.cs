/*
 * A Prism pub/sub event whose payload is a ProgressStatus value.
 */
using Prism.Events;
using Melvimex.Synctool.App.Services;

namespace Melvimex.Synctool.App.Events
{
    internal class ProgressEvent : PubSubEvent<ProgressStatus>
    {
    }
}
