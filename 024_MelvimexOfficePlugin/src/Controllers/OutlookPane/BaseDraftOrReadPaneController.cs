/*
 * Shows or hides a pane based on the subclass's visibility test, feeding it the active message
 * when shown and clearing it when hidden.
 */
using Melvimex.Common;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.OfficePlugin.Addin;

namespace Melvimex.OfficePlugin.Controllers.OutlookPane;

internal abstract class BaseDraftOrReadPaneController : BasePaneController
{
    protected BaseDraftOrReadPaneController(IAddinModule addin) : base(addin)
    {
    }

    /// <summary>
    /// Null when there is no active message or when it is not the legacy message type.
    /// </summary>
    protected ILegacyMelvimexMessageBase? GetCurrentActiveMessage() => CurrentActiveMessage as ILegacyMelvimexMessageBase;

    public override void Refresh()
    {
        if (IsVisible())
        {
            PaneInstance?.SetMessage(CurrentActiveLegacyMessage);
            PaneInstance?.ShowPane(true, false);
        }
        else
        {
            PaneInstance?.ShowPane(false, false);
            PaneInstance?.SetMessage(null);
        }
    }
}
