/*
 * Passes explorer pane refresh and selection-change calls straight through to the explorer
 * operations held by the add-in's Outlook controller.
 */
using System;
using Melvimex.OfficePlugin.Addin;
using Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces;
using Melvimex.OfficePlugin.Legacy;

namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations;

[Obsolete("DO NOT USE! Only here for legacy reasons.", false)]
internal class ExplorerOperationsFacade : IExplorerOperationsFacade
{
    private readonly IAddinModule _addinModule;

    public ExplorerOperationsFacade(IAddinModule addinModule)
    {
        _addinModule = addinModule;
    }

    /// <summary>
    /// Looked up through the add-in module on every call, so each pass-through uses the controller
    /// current at that moment.
    /// </summary>
    public IExplorerOperations ExplorerOperations => _addinModule.OutlookController.ExplorerOps;
    public void RefreshPanes() => ExplorerOperations.RefreshPanes();

    public void OnExplorerSelectionChange() => ExplorerOperations.OnExplorerSelectionChange();
}
