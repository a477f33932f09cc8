/*
 * Keeps an in-memory list of inspector sessions keyed by the inspector's hash code, and raises an
 * event after each lifecycle change. StartSession adds a session once per key. The other three
 * methods look up the session by the same key and do nothing for an inspector that was never
 * started. Activation state lives on the session object itself, which providers later read to find
 * the active window.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Interop.Manager.Contracts;
using Melvimex.Interop.Model;
using Melvimex.Interop.Model.Contracts;

namespace Melvimex.Interop.Manager;

public class InspectorSessionManager : IInspectorSessionManager
{
    public List<IInspectorSession> Sessions { get; } = new();

    public event EventHandler<InspectorSessionEventArgs>? SessionStarted;
    public event EventHandler<InspectorSessionEventArgs>? SessionActivated;
    public event EventHandler<InspectorSessionEventArgs>? SessionDeactivated;
    public event EventHandler<InspectorSessionEventArgs>? SessionEnded;

    public void StartSession(Inspector inspector)
    {
        // A second start for the same key is ignored, so SessionStarted fires at most once per key
        // while that session is listed.
        if (Sessions.Exists(s => s.Id.Equals(inspector.GetHashCode())))
        {
            return;
        }

        var inspectorSession = new InspectorSession(inspector.GetHashCode(), inspector);
        Sessions.Add(inspectorSession);
        SessionStarted?.Invoke(this, new InspectorSessionEventArgs(inspectorSession));
    }

    public void ActivateSession(Inspector inspector)
    {
        // Active is set through the concrete type because the interface exposes it read-only, so a
        // list entry of another type would throw InvalidCastException.
        var inspectorSession = Sessions.Find(s => s.Id.Equals(inspector.GetHashCode()));

        if (inspectorSession == null)
        {
            return;
        }

        ((InspectorSession)inspectorSession).Active = true;
        SessionActivated?.Invoke(this, new InspectorSessionEventArgs(inspectorSession));
    }

    public void DeactivateSession(Inspector inspector)
    {
        var inspectorSession = Sessions.Find(s => s.Id.Equals(inspector.GetHashCode()));

        if (inspectorSession == null)
        {
            return;
        }

        ((InspectorSession)inspectorSession).Active = false;
        SessionDeactivated?.Invoke(this, new InspectorSessionEventArgs(inspectorSession));
    }

    public void EndSession(Inspector inspector)
    {
        var inspectorSession = Sessions.Find(s => s.Id.Equals(inspector.GetHashCode()));

        if (inspectorSession == null)
        {
            return;
        }

        // SessionEnded fires before the removal, so handlers can still find the session in
        // Sessions.
        SessionEnded?.Invoke(this, new InspectorSessionEventArgs(inspectorSession));
        Sessions.Remove(inspectorSession);
    }
}
