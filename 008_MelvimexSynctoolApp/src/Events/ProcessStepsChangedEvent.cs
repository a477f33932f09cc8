/*
 * A Prism pub/sub event whose payload is a list of SyncProcessStep entries.
 */
using System.Collections.Generic;
using Prism.Events;
using Melvimex.Synctool.App.Services.Interfaces;

namespace Melvimex.Synctool.App.Events
{
    internal class ProcessStepsChangedEvent : PubSubEvent<List<SyncProcessStep>>
    {
    }
}
