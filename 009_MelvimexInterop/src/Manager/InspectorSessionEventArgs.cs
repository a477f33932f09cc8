/*
 * Event payload carrying the inspector session that a session manager started, activated,
 * deactivated or ended.
 */
using System;
using Melvimex.Interop.Model.Contracts;

namespace Melvimex.Interop.Manager;

public class InspectorSessionEventArgs : EventArgs
{
    public IInspectorSession InspectorSession { get; }

    public InspectorSessionEventArgs(IInspectorSession inspectorSession)
    {
        InspectorSession = inspectorSession;
    }
}
