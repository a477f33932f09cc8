/*
 * Declares reply and forward handling: a settable flag, start handlers for forwarding and replying
 * (with a reply-all switch) and a setup call.
 */
using Microsoft.Office.Interop.Outlook;
 
namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces
{
    public interface IReplyForwardOperations
    {
        bool ForwardOrReplyMsg { get; set; }
        bool OnStartForward(MailItem forwardMail);
        bool OnStartReply(MailItem replyMail, bool replyAll);
        /// <summary>
        /// messageId defaults to 0.
        /// </summary>
        void SetUpReplyOrForward(bool isSingle, bool isReply, long messageId = default);
    }
}
