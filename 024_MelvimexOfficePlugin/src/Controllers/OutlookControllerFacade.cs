/*
 * Exposes Outlook controller operations through IOutlookControllerFacade by forwarding each call
 * to the controller the add-in module holds. That controller is read afresh on every call. Send,
 * attachment, delete, reply and forward events go to the controller or to its operation groups.
 * IsBusySending reads the static flag on the OutlookController class, not on the instance.
 */
namespace Melvimex.OfficePlugin.Controllers;

using AddinExpress.MSO;
using Microsoft.Office.Interop.Outlook;
using System;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Messages;
using Melvimex.OfficePlugin.Addin;
using Melvimex.OfficePlugin.Controllers.Interfaces;
using Melvimex.OfficePlugin.Legacy;

[Obsolete("DO NOT USE! Only here for legacy reasons.")]
public class OutlookControllerFacade : IOutlookControllerFacade
{
    private readonly IAddinModule _addinModule;

    public OutlookControllerFacade(IAddinModule addinModule)
    {
        _addinModule = addinModule;
    }

    public IOutlookController? OutlookController => _addinModule.OutlookController;

    public bool IsOutlookInForeFront()
    {
        // Returns false when the module has no controller yet, instead of throwing.
        return (OutlookController?.IsOutlookInForeFront() ?? false);
    }

    public bool IsBusySending => Melvimex.OfficePlugin.Controllers.OutlookController.IsBusySending;

    public IMelvimexMessageBase GetCurrentMessage()
    {
        // The members below dereference the controller without a null check, so they require the
        // module to hold one; without it they throw NullReferenceException.
        return OutlookController.CurrentMessage;
    }

    public void ShowMessageBoxWhenChangingAccount()
    {
        OutlookController.ShowMessageBoxWhenChangingAccount();
    }

    public void OnSend(AddinExpress.MSO.ADXCancelEventArgs e)
    {
        OutlookController.OnSend(e);
    }

    public void OnSendUsingAccountChanged()
    {
        OutlookController.OnSendUsingAccountChanged();
    }

    public void OnAttachmentAdd(Attachment attachment)
    {
        OutlookController.AttachmentOps.OnAttachmentAdd(attachment);
    }

    public void OnAttachmentRemove(Attachment attachment)
    {
        OutlookController.AttachmentOps.OnAttachmentRemove(attachment);
    }

    public void OnBeforeDelete(MailItem item, ADXCancelEventArgs e)
    {
        OutlookController.CurrentMessageOps.OnBeforeDelete(item, e);
    }

    public bool OnStartForward(MailItem forwardMail)
    {
        // The forward handler's result is returned to the caller unchanged.
        return OutlookController.ReplyForwardOps.OnStartForward(forwardMail);
    }

    public MailItem GetCurrentMailFromContext(MelvimexMessageId? expectedMelvimexId = null, bool logWhenCalled = true)
    {
        return OutlookController.GetCurrentMailFromContext();
    }

    public bool OnStartReply(MailItem replyMail, bool replyAll)
    {
        return OutlookController.ReplyForwardOps.OnStartReply(replyMail, replyAll); ;
    }

    public void OnProcessWrite()
    {
        OutlookController.OnProcessWrite();
    }
}
