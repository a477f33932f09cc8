/*
 * Keeps a collection of explorer pane controllers and declares handlers for explorer activation
 * and selection changes. It also offers active-explorer lookup, selection clearing and a pane
 * refresh.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using Melvimex.OfficePlugin.Controllers.OutlookPane;
 
namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces
{
    public interface IExplorerOperations
    {
        ICollection<BasePaneController> ExplorerControllers { get; }

        void AddExplorerController(BasePaneController controller);
        void OnExplorerActivate(Explorer explorer);
        void OnExplorerSelectionChange();
        Explorer GetActiveExplorer();
        bool IsExplorerActive();
        void ClearExplorerSelection();
        void RefreshPanes();
    }
}
