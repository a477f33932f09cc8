/*
 * Acts as the root contract through which the add-in reaches Outlook. It groups the operation
 * objects for attachments, the current message, explorers, inspectors, decryption, mail items,
 * deletion, recipients, reply and forward, sending, sent folders and sent-item syncing, together
 * with the ribbon and command-bar controllers. It also carries lifecycle calls, an Initialize and
 * an asynchronous QuitAsync. Event entry points cover new mail, sending, account changes and
 * inspector closing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AddinExpress.MSO;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Messages;
using Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces;
 
namespace Melvimex.OfficePlugin.Controllers.Interfaces
{
    public interface IOutlookController : IAddinControllerBase
    {
        IAttachmentOperations AttachmentOps { get; }
        IOutlookCommandBarController CommandBarController { get; }
        /// <summary>
        /// Same signature as the method on ICurrentMessageOperations; both parameters are optional,
        /// so callers can ask for the mail in context without naming an expected message id.
        /// </summary>
        MailItem GetCurrentMailFromContext(MelvimexMessageId expectedMelvimexId = null, bool logWhenCalled = true);
        ICurrentMessageOperations CurrentMessageOps { get; }
        ILegacyMelvimexMessageBase CurrentMessage { get; }
        IMelvimexMessageOutlookEmail CurrentDraftMessage { get; }
        /// <summary>
        /// A settable set of subjects, the same type that
        /// IMailDeleteOperations.DeleteEmailWhenSubjectMatches takes.
        /// </summary>
        HashSet<string> EmailSubjectsToDelete { get; set; }
        IExplorerOperations ExplorerOps { get; }
        IInspectorOperations InspectorOps { get; }
        bool IsSentMsgFile { get; }
        IMailDecryptionOperations MailDecryptionOps { get; }
        IMailItemOperations MailItemOps { get; }
        IMailDeleteOperations MailDeleteOperations { get; }
        IRecipientOperations RecipientOps { get; }
        IReplyForwardOperations ReplyForwardOps { get; }
        IOutlookRibbonController RibbonController { get; }
        ISendOperations SendOps { get; }
        ISentFolderOperations SentFoldersOps { get; }
        ISyncSentItemsOperations SyncSentOps { get; }

        void DownloadMessageToMail(IMelvimexIncomingMessage message);

        void Initialize();

        void OnProcessWrite();

        void OnNewEmail(object sender, string entryIDCollection);

        /// <summary>
        /// Two overloads: one takes only a cancelable event argument, the other a sender and an
        /// item-send argument, so either handler shape can be wired to it.
        /// </summary>
        void OnSend(ADXCancelEventArgs e);
        void OnSend(object sender, ADXOlItemSendEventArgs e);
        void OnSendUsingAccountChanged();
        Task QuitAsync();

        void ShowMessageBoxWhenChangingAccount();

        void OnInspectorClosed();

        bool IsOutlookInForeFront();
    }
}
