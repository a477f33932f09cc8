/*
 * Defines the contract for tracking Outlook inspector windows as sessions: callers report the
 * start, activation, deactivation and end of an inspector, and listeners watch the matching events
 * and the live Sessions list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Interop.Model.Contracts;

namespace Melvimex.Interop.Manager.Contracts;

public interface IInspectorSessionManager
{
    List<IInspectorSession> Sessions { get; }

    event EventHandler<InspectorSessionEventArgs> SessionStarted;
    event EventHandler<InspectorSessionEventArgs> SessionActivated;
    event EventHandler<InspectorSessionEventArgs> SessionDeactivated;
    event EventHandler<InspectorSessionEventArgs> SessionEnded;

    void StartSession(Inspector inspector);
    void ActivateSession(Inspector inspector);
    void DeactivateSession(Inspector inspector);
    void EndSession(Inspector inspector);
}
