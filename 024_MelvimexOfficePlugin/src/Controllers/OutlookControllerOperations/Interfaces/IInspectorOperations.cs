/*
 * Does the same for inspector windows, holding pane controllers that can be added and removed and
 * handling inspector activation, closing and creation.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using Melvimex.OfficePlugin.Controllers.OutlookPane;
 
namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces
{
    public interface IInspectorOperations
    {
        ICollection<BasePaneController> InspectorControllers { get; }
        void AddInspectorController(BasePaneController controller);
        void OnInspectorActivate(Inspector inspector);
        void OnInspectorClose(Inspector inspector);
        /// <summary>
        /// The inspector arrives typed as object, unlike OnInspectorActivate and OnInspectorClose,
        /// which take Inspector.
        /// </summary>
        void OnNewInspector(object sender, object inspector);
        void RemoveInspectorController(BasePaneController controller);
        bool TryCloseInspectorRelatedToMail(string entryIdOfMailToClose);
        void ActivateInspector(MailItem mailItem);
    }
}
