using System.Diagnostics.CodeAnalysis;
using Melvimex.Common;
using Melvimex.OfficePlugin.Addin;

namespace Melvimex.OfficePlugin.Controllers.OutlookPane;

internal abstract class BaseConversationPaneController : BaseDraftOrReadPaneController
{
    protected BaseConversationPaneController(IAddinModule addin) : base(addin)
    {
    }

    [SuppressMessage("ReSharper", "RedundantBoolCompare")]
    protected override bool IsVisible()
    {
        // Both IsMelvimexMessage and IsEnabled must be true. A null or non-incoming message hides
        // the pane.
        return (CurrentActiveLegacyIncomingMessage?.IsMelvimexMessage ?? false) == true &&
               CurrentActiveLegacyIncomingMessage.IsEnabled == true;
    }
}
