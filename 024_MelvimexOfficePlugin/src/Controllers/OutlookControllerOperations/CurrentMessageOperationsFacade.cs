/*
 * Wires message property-change notifications to the current-message operations' handler and keeps
 * a set of message ids to answer whether a message is wired. Attach and detach each log at info
 * level, change the weak event subscription, then update the id set. IsEventAttached reads only
 * that set, so its answer holds only when every attach and detach goes through this class.
 */
using System;
using System.Collections.Generic;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Common.Model.Contracts;
using Melvimex.Legacy;
using Melvimex.Messages;
using Melvimex.OfficePlugin.Addin;
using Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces;
using Melvimex.OfficePlugin.Legacy;

namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations;

[Obsolete("DO NOT USE! Only here for legacy reasons.", false)]
internal class CurrentMessageOperationsFacade : ICurrentMessageOperationsFacade
{
    private readonly IAddinModule _addinModule;
    /// <summary>
    /// Keyed by message id rather than message object, so two message objects sharing an id count
    /// as one entry; a second attach adds no new entry, and a single detach removes it.
    /// </summary>
    private HashSet<Guid> AttachedEventHandlers { get; }

    public CurrentMessageOperationsFacade(IAddinModule addinModule)
    {
        _addinModule = addinModule;
        AttachedEventHandlers = new HashSet<Guid>();
    }

    public ICurrentMessageOperations CurrentMessageOperations => _addinModule.OutlookController.CurrentMessageOps;

    public void ValidateIncomingMessagesDecryptedFiles()
        => CurrentMessageOperations.ValidateIncomingMessagesDecryptedFiles();

    public void AttachPropertyChangedEvent(IMelvimexMessageBase melvimexMessage)
    {
        MelvimexCore.Get<ILogger>().LogMessage(
            $"{nameof(CurrentMessageOperations.Message_PropertyChangedEvent)} attached for message with id {melvimexMessage.MelvimexMessageId.MessageId}", ELogLevel.Info);
        ((IMelvimexBase)melvimexMessage).PropertyChangedWeak += CurrentMessageOperations.Message_PropertyChangedEvent;
        AttachedEventHandlers.Add(melvimexMessage.MelvimexMessageId.MessageId);
    }

    public void DetachPropertyChangedEvent(IMelvimexMessageBase melvimexMessage)
    {
        MelvimexCore.Get<ILogger>().LogMessage(
            $"{nameof(CurrentMessageOperations.Message_PropertyChangedEvent)} detached for message with id {melvimexMessage.MelvimexMessageId.MessageId}", ELogLevel.Info);
        ((IMelvimexBase)melvimexMessage).PropertyChangedWeak -= CurrentMessageOperations.Message_PropertyChangedEvent;
        AttachedEventHandlers.Remove(melvimexMessage.MelvimexMessageId.MessageId);
    }

    /// <summary>
    /// True after an attach for this id until a detach for it, and unaware of subscriptions made
    /// anywhere else.
    /// </summary>
    public bool IsEventAttached(IMelvimexMessageBase melvimexMessage) =>
        AttachedEventHandlers.Contains(melvimexMessage.MelvimexMessageId.MessageId);
}
