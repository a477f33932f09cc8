/*
 * Ties the top bar pane to one inspector: the controller is registered with the inspector
 * operations when created and removed when closed.
 */
using Melvimex.Common;
using Melvimex.OfficePlugin.Addin;
using Melvimex.OfficePlugin.Addin.OutlookPane;

namespace Melvimex.OfficePlugin.Controllers.OutlookPane;

internal class TopBarInspectorPaneController : BaseTopBarPaneController
{
    private TopBarInspectorPane? _paneInstance;
    protected override BasePane? PaneInstance => _paneInstance;

    public TopBarInspectorPaneController(IAddinModule addin, TopBarInspectorPane pane) : base(addin)
    {
        _paneInstance = pane;
        // Unlike the explorer variant, this assumes the Outlook controller and its inspector
        // operations are non-null.
        Addin.OutlookController.InspectorOps.AddInspectorController(this);
    }

    public override void Close()
    {
        Addin.OutlookController.InspectorOps.RemoveInspectorController(this);
        base.Close();
        _paneInstance = null;
    }
}
