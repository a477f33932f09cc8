/*
 * Binds a conversation pane to one inspector window, registering with the inspector operations on
 * creation and unregistering on close.
 */
using Melvimex.Common;
using Melvimex.OfficePlugin.Addin;
using Melvimex.OfficePlugin.Addin.OutlookPane;

namespace Melvimex.OfficePlugin.Controllers.OutlookPane;

internal class ConversationInspectorPaneController : BaseConversationPaneController
{
    private ConversationInspectorPane? _paneInstance;
    protected override BasePane? PaneInstance => _paneInstance;

    public ConversationInspectorPaneController(IAddinModule addin, ConversationInspectorPane pane) : base(addin)
    {
        _paneInstance = pane;
        Addin.OutlookController.InspectorOps.AddInspectorController(this);
    }

    public override void Close()
    {
        Addin.OutlookController.InspectorOps.RemoveInspectorController(this);
        base.Close();
        // From here on PaneInstance is null, so Refresh and RefreshMailFromController do nothing
        // for this controller.
        _paneInstance = null;
    }
}
