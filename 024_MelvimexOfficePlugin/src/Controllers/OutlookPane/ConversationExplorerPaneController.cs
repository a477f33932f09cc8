/*
 * Binds a conversation pane to the explorer and registers the controller with the explorer
 * operations at construction.
 */
using Melvimex.Common;
using Melvimex.OfficePlugin.Addin;
using Melvimex.OfficePlugin.Addin.OutlookPane;

namespace Melvimex.OfficePlugin.Controllers.OutlookPane;

internal class ConversationExplorerPaneController : BaseConversationPaneController
{
    private readonly ConversationExplorerPane _paneInstance;
    protected override BasePane PaneInstance => _paneInstance;

    public ConversationExplorerPaneController(IAddinModule addin, ConversationExplorerPane pane) : base(addin)
    {
        _paneInstance = pane;
        // Conditional access skips registration without error when the controller or its explorer
        // operations are null.
        Addin.OutlookController?.ExplorerOps?.AddExplorerController(this);
    }
}
