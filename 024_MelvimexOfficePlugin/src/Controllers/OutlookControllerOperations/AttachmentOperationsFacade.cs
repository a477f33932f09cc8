/*
 * Forwards attachment processing to the attachment operations held by the add-in's Outlook
 * controller, narrowing the draft message type on the way.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Messages;
using Melvimex.OfficePlugin.Addin;
using Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces;
using Melvimex.OfficePlugin.Legacy;

namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations;

[Obsolete("Use IAttachmentOperations directly instead.", false)]
internal class AttachmentOperationsFacade : IAttachmentOperationsFacade
{
    private readonly IAddinModule _addinModule;

    public AttachmentOperationsFacade(IAddinModule addinModule)
    {
        _addinModule = addinModule;
    }

    /// <summary>
    /// Resolved through the add-in module on each access, so it uses whatever controller the module
    /// holds at call time rather than one captured at construction.
    /// </summary>
    public IAttachmentOperations AttachmentOperations => _addinModule.OutlookController.AttachmentOps;

    public void ProcessAttachments(MailItem mail, IMelvimexDraftMessage message, bool forceUpdate = false)
    {
        // The cast throws if the draft is not an IMelvimexMessageOutlookEmail.
        AttachmentOperations.ProcessAttachments(mail, (IMelvimexMessageOutlookEmail)message, forceUpdate);
    }
}
