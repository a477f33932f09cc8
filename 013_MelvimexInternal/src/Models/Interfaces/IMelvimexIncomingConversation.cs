/*
 * Contract for an incoming conversation tied to an account. It exposes access data, participants,
 * events, files and per-message open data, along with flags for retrieval progress, revocation and
 * external images. Async operations act on individual message ids (delete, revoke, unrevoke, set
 * or remove a scheduled expiration, send to a connected service), and most of them return a bool.
 * Retrieval comes in a synchronous form and an async form, and the async form takes an optional
 * share token and incoming message.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.OpenedBy;
using Melvimex.Conversations;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Messages;
using Melvimex.Mail;
using Melvimex.Recipients;

namespace Melvimex.Internal.Models.Interfaces
{
    public interface IMelvimexIncomingConversation : IConversation, IMelvimexConversation, Common.Model.Contracts.IMelvimexBase
    {
        MelvimexIncomingAccess Access { get; }

        IMelvimexAccount Account { get; }

        bool AllDataReceived { get; }

        bool BlockForwardReply { get; }

        bool ContainsNonCachedExternalImages { get; set; }

        IEnumerable<ConversationEvent> Events { get; }

        bool ExternalImagesAllowedByUser { get; set; }

        long FileCounter { get; }

        /// <summary>
        /// Files are keyed by the pair of file name and server id, so two files with the same name
        /// but different server ids are separate entries. A ConcurrentDictionary allows this map to
        /// be read and changed from several threads.
        /// </summary>
        ConcurrentDictionary<(string FileName, string OnServerId), IMelvimexIncomingFile> Files { get; }

        bool IsActive { get; }

        bool IsMelvimexConversation { get; }

        long MessageCounter { get; }

        /// <summary>
        /// Open data is keyed by message id and exposed read-only.
        /// </summary>
        ReadOnlyDictionary<long, GetOKContent> MessageOpenData { get; }

        bool MetaDataReceived { get; set; }

        bool NotLoadFullMessage { get; set; }

        IEnumerable<ConversationParticipant> Participants { get; }
        
        bool PollTriggerReceived { get; set; }

        bool RetrievingData { get; set; }

        bool Revoked { get; set; }

        string ShareId { get; set; }

        string Subject { get; }

        Task<bool> DeleteMessageAsync(long messageId);

        Task<bool> GetAllMessagesAsync();

        void Invalidate();

        void PollTrigger(string conversationId);

        void Refresh();

        Task<bool> RemoveScheduledExpirationAsync(long messageId);

        void RetrieveConversation();

        /// <summary>
        /// Both optional arguments default to null.
        /// </summary>
        Task<bool> RetrieveConversationAsync(string shareToken = null, IMelvimexIncomingMessage melvimexIncomingMessage = null);

        Task<bool> RevokeMessageAsync(long messageId);

        Task<bool> SendMessageToConnectedServiceAsync(long messageId, string serviceId);

        void UpdateOwner(EmailAddress email);

        Task<bool> SetScheduledExpirationAsync(long messageId);

        Task<bool> UnRevokeMessageAsync(long messageId);

        Task<bool> UpdateVerificationMethodAsync(string participantId, EVerificationType verificationType, string accessRightTypeId, string updatedAccessValue, bool requiredUserInput);

        Task UserAllowedExternalImagesAsync();

        /// <summary>
        /// Takes the concrete MelvimexIncomingFile rather than the IMelvimexIncomingFile interface.
        /// </summary>
        void FileDownloadDone(MelvimexIncomingFile file);
    }
}
