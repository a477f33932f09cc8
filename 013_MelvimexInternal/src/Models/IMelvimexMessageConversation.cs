/*
 * Contract for a message conversation in this namespace, adding incoming-message links, forward
 * and reply flags, quoted message ids and builders for the draft, finalize and metadata request
 * objects. Each forward and reply flag has an OriginalValue counterpart stored beside it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Finalize;
using MetadataPostRequestParameter = Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Metadata.PostRequestParameter;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Conversations;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Messages;

namespace Melvimex.Internal.Models
{
    /// <summary>
    /// The base is written with its full name because, inside this namespace, the plain name
    /// IMelvimexMessageConversation would refer to this interface itself.
    /// </summary>
    public interface IMelvimexMessageConversation : Melvimex.Conversations.IMelvimexMessageConversation, Melvimex.Common.Model.Contracts.IMelvimexBase
    {
        string IncomingDownloadGrant { get; }

        bool IncomingFullAccess { get; }

        IMelvimexIncomingMessage IncomingMessage { get; set; }

        bool IsForwardAll { get; set; }

        bool IsForwardAllOriginalValue { get; set; }

        bool IsForwardSingle { get; set; }

        bool IsForwardSingleOriginalValue { get; set; }

        bool IsQuote { get; set; }

        bool IsReplyAllOriginalValue { get; set; }

        bool IsReplyToSenderOriginalValue { get; set; }

        string OnServerID { get; set; }

        IEnumerable<long> QuotedMessageIds { get; set; }

        IMelvimexIncomingIdentifier ReplyId { get; set; }

        long TotalNumberOfMessagesInConversation { get; }

        System.Threading.Tasks.Task CleanupEnvelopeAsync();

        DateTimeOffset? CreateDateOffset(double? timeValue, TimeConstructType? etimeConstruct);

        /// <summary>
        /// Both draft builders take useBodyTextForValidation, which defaults to false.
        /// </summary>
        DraftRequest CreateDraft(bool useBodyTextForValidation = false);

        ConversationDraftRequest CreateConversationDraft(bool useBodyTextForValidation = false);

        PostRequestParameter CreatePostRequestParameter();

        MetadataPostRequestParameter CreateMetadataPostRequestParameter();

        void SetForwardAllOnOrOff(bool setOn);
    }
}
