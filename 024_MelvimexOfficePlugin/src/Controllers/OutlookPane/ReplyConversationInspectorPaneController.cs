/*
 * Binds the reply pane to a single inspector, adding itself to the inspector operations when built
 * and removing itself when closed.
 */
using Melvimex.Common;
using Melvimex.OfficePlugin.Addin;
using Melvimex.OfficePlugin.Addin.OutlookPane;

namespace Melvimex.OfficePlugin.Controllers.OutlookPane;

internal class ReplyConversationInspectorPaneController : BaseReplyConversationPaneController
{
    private ReplyConversationInspectorPane? _paneInstance;
    protected override BasePane? PaneInstance => _paneInstance;

    public ReplyConversationInspectorPaneController(IAddinModule addin, ReplyConversationInspectorPane pane) :
        base(addin)
    {
        _paneInstance = pane;
        Addin.OutlookController.InspectorOps.AddInspectorController(this);
    }

    public override void Close()
    {
        // Unregistering first means the inspector operations drop this controller before its pane
        // reference is released.
        Addin.OutlookController.InspectorOps.RemoveInspectorController(this);
        base.Close();
        _paneInstance = null;
    }
}
