/*
 * Hands mail-item synchronization for incoming messages to the decryption operations held by the
 * add-in's Outlook controller, narrowing the message to the incoming-message type.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Legacy;
using Melvimex.Messages;
using Melvimex.OfficePlugin.Addin;
using Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces;
using Melvimex.OfficePlugin.Legacy;

namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations;

[Obsolete("DO NOT USE! Only here for legacy reasons.", false)]
internal class MailDecryptionOperationsFacade : IMailDecryptionOperationsFacade
{
    private readonly IAddinModule _addinModule;

    public MailDecryptionOperationsFacade(IAddinModule addinModule)
    {
        _addinModule = addinModule;
    }

    /// <summary>
    /// Evaluated through the add-in module on each use with no null check on the controller or its
    /// operations, so both must be set before any sync call.
    /// </summary>
    public IMailDecryptionOperations MailDecryptionOperations => _addinModule.OutlookController.MailDecryptionOps;

    /// <summary>
    /// The cast throws if the message is not an IMelvimexIncomingMessage. All flags are passed
    /// through unchanged.
    /// </summary>
    public void SyncMailItemWithIncomingMessage(MailItem mail, IMelvimexMessage incomingMessage,
        bool saveMessagesUnencrypted, bool forceRefresh = false)
        => MailDecryptionOperations.SyncMailItemWithIncomingMessage(mail, (IMelvimexIncomingMessage)incomingMessage,
            saveMessagesUnencrypted, forceRefresh);
}
