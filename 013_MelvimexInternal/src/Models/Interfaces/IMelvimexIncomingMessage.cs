/*
 * Describes a received message as the legacy interface set plus IMelvimexMessage. It exposes the
 * message's account, conversation, access and decryption parts, an identifier, and flags for the
 * notification subject. Its methods render HTML, hash the history and summarise one message by
 * index. An implementer must satisfy every listed base interface, including the property-change
 * contracts shared with the other models here.
 */
using System;
using System.Collections.Generic;

using Melvimex.Common.Model.Contracts;
using Melvimex.Messages;

namespace Melvimex.Internal.Models.Interfaces
{
  /// <summary>
  /// Marked obsolete, so every use raises a compiler warning; it still extends IMelvimexMessage, so
  /// code can move to that interface first.
  /// </summary>
  [Obsolete("Use Melvimex.Messages.IMelvimexMessage instead.")]
  public interface IMelvimexIncomingMessage : 
    ILegacyMelvimexMessageBase, 
    IMelvimexBase, IWeakEventHandlerSource<Common.Model.PropertyChangedEventArgs>, IMelvimexOnPropertyChanged, 
    IMelvimexMessage
  {
    MelvimexIncomingAccess Access { get; }
    IMelvimexAccount Account { get; }
    IMelvimexIncomingConversation Conversation { get; }
    IMelvimexIncomingMessageDecryption Decryption { get; }
    bool HasOtherNotificationSubject { get; }
    bool HTMLLoaded { get; set; }
    IMelvimexIncomingIdentifier Identifier { get; set; }
    bool IsActionNotificationEmail { get; set; }
    string NotificationSubject { get; set; }
    bool ShowFilesWhenRevoked { get; set; }

    IEnumerable<IMelvimexIncomingFile> GetFilesOfIncomingMessage(IEnumerable<long> messageIdsToLoadFiles);
    /// <summary>
    /// All six parameters are optional, so callers name only the switches they change. messageId
    /// defaults to null, so leaving it out is the same as passing null.
    /// </summary>
    string GetMessageHtml(bool doFullConversation = false, bool forConversationHashMatchingOnly = false, bool currentMessageOnly = false, bool hideFooter = false, bool showAttachmentList = false, long? messageId = null);
    string GetCurrentMessageSenderHtml();
    string GetMessageHistoryHash(string fullString = null);
    /// <summary>
    /// By default every part is included, joined with " - ", and maxOfTotalString is 200. Callers
    /// should turn parts off by name rather than by position.
    /// </summary>
    string GetMessageInfo(long messageIndex, bool includeConversationSubject = true, bool includeMessageIndex = true, bool includeMessageDate = true, bool includeMessageSenderInfo = true, string delimiter = " - ",int maxOfTotalString = 200);
  }
}
