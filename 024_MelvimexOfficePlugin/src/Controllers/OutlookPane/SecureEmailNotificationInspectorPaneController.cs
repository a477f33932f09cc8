/*
 * Inspector counterpart of the notification pane. It is visible when the active incoming message
 * has a non-blank NTA7516Provider, and the controller is registered with the inspector operations
 * on creation and removed from them on close.
 */
using Melvimex.Common;
using Melvimex.OfficePlugin.Addin;
using Melvimex.OfficePlugin.Addin.OutlookPane;

namespace Melvimex.OfficePlugin.Controllers.OutlookPane;

internal class SecureEmailNotificationInspectorPaneController : BaseDraftOrReadPaneController
{
    private SecureEmailNotificationInspectorPane? _paneInstance;
    protected override BasePane? PaneInstance => _paneInstance;

    public SecureEmailNotificationInspectorPaneController(IAddinModule addin, SecureEmailNotificationInspectorPane pane) : base(addin)
    {
        _paneInstance = pane;
        Addin.OutlookController.InspectorOps.AddInspectorController(this);
    }

    public override void Close()
    {
        Addin.OutlookController.InspectorOps.RemoveInspectorController(this);
        base.Close();
        // Clearing the pane last turns later Refresh calls on this controller into no-ops.
        _paneInstance = null;
    }

    protected override bool IsVisible()
    {
        return !string.IsNullOrWhiteSpace(CurrentActiveLegacyIncomingMessage?.NTA7516Provider);
    }
}
