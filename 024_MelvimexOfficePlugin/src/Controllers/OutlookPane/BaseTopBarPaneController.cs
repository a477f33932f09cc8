/*
 * Shows the top bar for an enabled draft, or always when NeverHideTopBar is set.
 */
using Melvimex.Core.Config;
using Melvimex.OfficePlugin.Addin;

namespace Melvimex.OfficePlugin.Controllers.OutlookPane;

internal abstract class BaseTopBarPaneController : BaseDraftOrReadPaneController
{
    protected BaseTopBarPaneController(IAddinModule addin) : base(addin)
    {
    }

    protected override bool IsVisible()
    {
        var currentMessage = GetCurrentActiveMessage();
        // NeverHideTopBar overrides everything, including a null active message.
        return currentMessage != null && currentMessage.IsEnabled && currentMessage is { IsDraft: true } ||
               SystemConfigurationFacade.CurrentValue.NeverHideTopBar;
    }
}
