/*
 * A Prism pub/sub event whose payload is the SyncSettings object.
 */
using Prism.Events;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.Events
{
    internal class SettingsUndoRedoEvent : PubSubEvent<SyncSettings>
    {
    }
}
