/*
 * Describes a draft being composed as the legacy interface set plus IMelvimexDraftMessage and
 * attachment awareness. It exposes the draft's account, conversation, files, recipients, sender,
 * expiration and validation parts, along with send-state flags. Its methods build replies or
 * quotes from an IMelvimexIncomingMessage and run the send path through an ISender dialog.
 */
using System;
using System.Threading.Tasks;

using Melvimex.Common.Interfaces;
using Melvimex.Common.Model.Contracts;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Messages;

namespace Melvimex.Internal.Models.Interfaces
{
  /// <summary>
  /// Obsolete in favour of IMelvimexDraftMessage, which it also extends so callers can migrate
  /// gradually.
  /// </summary>
  [Obsolete("Use Melvimex.Messages.IMelvimexDraftMessage instead.")]
  public interface IMelvimexMessageOutlookEmail : 
    ILegacyMelvimexMessageBase, 
    IMelvimexBase, IWeakEventHandlerSource<Common.Model.PropertyChangedEventArgs>, IMelvimexOnPropertyChanged,
    IAttachmentAwareMelvimexMessage,
    IMelvimexDraftMessage
  {
    IMelvimexAccount Account { get; }
    bool CanTrySend { get; }
    IMelvimexMessageConversation Conversation { get; }
    MelvimexMessageExpiration Expiration { get; }
    IMelvimexMessageFiles MessageFiles { get; }
    MelvimexHumanErrorDetection HumanErrorDetection { get; }
    bool IsActive { get; }
    bool IsSaved { get; set; }
    bool IsSending { get; set; }
    bool IsSent { get; set; }
    bool IsOriginalMailNTA7516Compliant { get; set; }
    /// <summary>
    /// Signature to use only on Outlook emails
    /// </summary>
    string MessageSignature { set; }
    IMelvimexMessageRecipients Recipients { get; }
    bool SendConfirmationValid { get; set; }
    IMelvimexMessageSender Sender { get; }
    bool MailCanceledWhileSending { get; set; }
    IMelvimexMessageValidation Validation { get; }
    IMelvimexValidations Validations { get; }
    bool MelvimexEnabledAutomatically { get; set; }
    bool MelvimexEnabledDuringSend { get; }

    void SetSendState(bool isBeingSent);
    Task Delete();
    bool ForceFullAccess();
    bool QuoteToForward();
    void RebuildIntoQuote(bool isForwardAll);
    bool RemoveReplyOrQuote();
    void Rendered();
    void LogSentWithoutMelvimex();
    void SetBodyToPlainText();
    void SetMonitoring(bool enableMonitoring = false, bool sendViaMelvimex = false);
    /// <summary>
    /// Both forward flags are required. messageOverride defaults to null, so leaving it out equals
    /// passing null.
    /// </summary>
    bool SetQuoteOn(IMelvimexIncomingMessage incoming, bool isForwardAll, bool isForwardSingle, long? messageOverride = null);
    bool SetReplyOn(IMelvimexIncomingMessage incoming, bool isOriginalSingle = false);

    Task<bool> CheckIfAllowedToSendWithoutMelvimexAsync(ISender senderDialog);
    /// <summary>
    /// Unlike CheckIfAllowedToSendWithoutMelvimexAsync, this also takes mailIsSentViaAms, which has
    /// no default and must always be passed.
    /// </summary>
    Task<bool> TrySendWithMelvimexAsync(ISender senderDialog, bool mailIsSentViaAms);
    bool ValidSecuritySettings();

    Task Logout();
  }
}
