/*
 * Attaches the reply pane to the explorer and registers the controller with the explorer
 * operations when they exist.
 */
using Melvimex.Common;
using Melvimex.OfficePlugin.Addin;
using Melvimex.OfficePlugin.Addin.OutlookPane;

namespace Melvimex.OfficePlugin.Controllers.OutlookPane;

internal class ReplyConversationExplorerPaneController : BaseReplyConversationPaneController
{
    private readonly ReplyConversationExplorerPane _paneInstance;
    protected override BasePane PaneInstance => _paneInstance;

    public ReplyConversationExplorerPaneController(IAddinModule addin, ReplyConversationExplorerPane pane) : base(addin)
    {
        _paneInstance = pane;
        // Registration is skipped without error if the Outlook controller or its explorer
        // operations are null.
        Addin.OutlookController?.ExplorerOps?.AddExplorerController(this);
    }
}
