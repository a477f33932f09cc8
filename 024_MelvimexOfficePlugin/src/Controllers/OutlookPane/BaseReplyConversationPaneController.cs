/*
 * Shows the pane for an enabled message that is a reply, or a quote while EnableBccForwarding is
 * off.
 */
using Melvimex.Common;
using Melvimex.Core.Config;
using Melvimex.OfficePlugin.Addin;

namespace Melvimex.OfficePlugin.Controllers.OutlookPane;

internal abstract class BaseReplyConversationPaneController : BaseDraftOrReadPaneController
{
    protected BaseReplyConversationPaneController(IAddinModule addin) : base(addin)
    {
    }

    protected override bool IsVisible()
    {
        var currentMessage = GetCurrentActiveMessage();
        // && binds tighter than ||, so the configuration check applies only to the quote case.
        return currentMessage != null && currentMessage.IsEnabled &&
               (currentMessage.IsReply ||
                !SystemConfigurationFacade.CurrentValue.EnableBccForwarding && currentMessage.IsQuote);
    }
}
