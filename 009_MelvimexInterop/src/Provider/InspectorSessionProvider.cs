/*
 * Answers session queries by searching the manager's live Sessions list on each call, and keeps no
 * state of its own.
 */
using Melvimex.Interop.Manager.Contracts;
using Melvimex.Interop.Model.Contracts;
using Melvimex.Interop.Provider.Contracts;

namespace Melvimex.Interop.Provider;

public class InspectorSessionProvider : IInspectorSessionProvider
{
    private readonly IInspectorSessionManager _inspectorSessionManager;

    /// <summary>
    /// Returns the first session flagged active, or null when there is none.
    /// </summary>
    public IInspectorSession? Active => _inspectorSessionManager.Sessions.Find(s => s.Active);

    public InspectorSessionProvider(IInspectorSessionManager inspectorSessionManager)
    {
        _inspectorSessionManager = inspectorSessionManager;
    }

    public IInspectorSession? ById(int id)
    {
        return _inspectorSessionManager.Sessions.Find(s => s.Id.Equals(id));
    }
}
