/*
 * Connects the top bar pane to the explorer and registers the controller with the explorer
 * operations at construction, if they are available.
 */
using Melvimex.Common;
using Melvimex.OfficePlugin.Addin;
using Melvimex.OfficePlugin.Addin.OutlookPane;

namespace Melvimex.OfficePlugin.Controllers.OutlookPane;

internal class TopBarExplorerPaneController : BaseTopBarPaneController
{
    private readonly TopBarExplorerPane _paneInstance;
    protected override BasePane PaneInstance => _paneInstance;

    public TopBarExplorerPaneController(IAddinModule addin, TopBarExplorerPane pane) : base(addin)
    {
        _paneInstance = pane;
        Addin.OutlookController?.ExplorerOps?.AddExplorerController(this);
    }
}
