/*
 * Groups the four participant operations so callers reach them as properties. The constructor
 * creates each child with the same ApiClient, so the token, handlers and HttpClient are shared.
 * The private setters keep the children fixed for the object's lifetime.
 */
using System.Net.Http;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Resources.Conversations;
using Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid;
using Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Participants;
using Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Participants.ParticipantUuidVerification;
using Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Participants.Finalize;
using Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Participants.Validation;
using Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Participants.Remove;
namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Participants
{
    public class ParticipantsResourceType
    {
        private readonly ApiClient proxy;
        public ParticipantUuidVerificationResourceType ParticipantUuidVerification {get; private set; }

        public FinalizeResourceType Finalize {get; private set; }

        public ValidationResourceType Validation {get; private set; }

        public RemoveResourceType Remove {get; private set; }

        /// <summary>
        /// Internal, so instances come only from code inside this assembly that already holds an
        /// ApiClient.
        /// </summary>
        internal ParticipantsResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            ParticipantUuidVerification = new ParticipantUuidVerificationResourceType(proxy);
            Finalize = new FinalizeResourceType(proxy);
            Validation = new ValidationResourceType(proxy);
            Remove = new RemoveResourceType(proxy);
        }

        /// <summary>
        /// Base path of the group. Each child holds its own longer template under this prefix.
        /// </summary>
        public string Url { get { return "conversations/{conversation_uuid}/participants"; } }

    }
}
