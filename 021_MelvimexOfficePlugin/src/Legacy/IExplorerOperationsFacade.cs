/*
 * Legacy contract for refreshing panes and reacting to explorer selection changes.
 */
namespace Melvimex.OfficePlugin.Legacy
{
    using System;

    [Obsolete("DO NOT USE! Only here for legacy reasons.")]
    public interface IExplorerOperationsFacade
    {
        void RefreshPanes();
        void OnExplorerSelectionChange();
    }
}
