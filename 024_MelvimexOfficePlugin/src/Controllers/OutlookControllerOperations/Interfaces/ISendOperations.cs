/*
 * Declares a single validate-and-send step for a mail and its draft model that returns a
 * SendOperationResult; skipCheckSendState defaults to false.
 */
using Microsoft.Office.Interop.Outlook;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.OfficePlugin.Models;

namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces
{
    public interface ISendOperations
    {
        SendOperationResult ValidateAndSend(MailItem mail, IMelvimexMessageOutlookEmail message,
            bool skipCheckSendState = false);
    }
}
