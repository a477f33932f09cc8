/*
 * Shows the notification pane in the explorer whenever the active incoming message carries a
 * non-blank NTA7516Provider value.
 */
using Melvimex.Common;
using Melvimex.OfficePlugin.Addin;
using Melvimex.OfficePlugin.Addin.OutlookPane;

namespace Melvimex.OfficePlugin.Controllers.OutlookPane;

internal class SecureEmailNotificationExplorerPaneController : BaseDraftOrReadPaneController
{
    private readonly SecureEmailNotificationExplorerPane _paneInstance;
    protected override BasePane PaneInstance => _paneInstance;

    public SecureEmailNotificationExplorerPaneController(IAddinModule addin, SecureEmailNotificationExplorerPane pane) :
        base(addin)
    {
        _paneInstance = pane;
        Addin.OutlookController.ExplorerOps.AddExplorerController(this);
    }

    protected override bool IsVisible()
    {
        // A null message, a non-incoming message, or a blank or whitespace provider all hide the
        // pane.
        return !string.IsNullOrWhiteSpace(CurrentActiveLegacyIncomingMessage?.NTA7516Provider);
    }
}
