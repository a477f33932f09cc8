/*
 * Groups the draft endpoints of one conversation. The constructor builds the finalize, metadata
 * and validation resources once, and all of them share the same ApiClient. Url returns the route
 * template with its placeholder still in place.
 */
namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft
{
    public class DraftResourceType
    {
        private readonly ApiClient proxy;
        public Api.Resources.Conversations.ConversationByUuid.Draft.Finalize.FinalizeResourceType Finalize { get; private set; }
        public Api.Resources.Conversations.ConversationByUuid.Draft.Metadata.MetadataResourceType Metadata { get; private set; }
        public Api.Resources.Conversations.ConversationByUuid.Draft.Validation.ValidationResourceType Validation { get; private set; }
        /// <summary>
        /// The children are built eagerly and hold the same proxy reference, so a token set on that
        /// client later is read by the metadata and validation requests when they run.
        /// </summary>
        internal DraftResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            Finalize = new Api.Resources.Conversations.ConversationByUuid.Draft.Finalize.FinalizeResourceType(proxy);
            Metadata = new Api.Resources.Conversations.ConversationByUuid.Draft.Metadata.MetadataResourceType(proxy);
            Validation = new Api.Resources.Conversations.ConversationByUuid.Draft.Validation.ValidationResourceType(proxy);
        }

        /// <summary>
        /// The {conversation_uuid} placeholder is returned as is; nothing in this class fills it
        /// in.
        /// </summary>
        public string Url
        {
            get
            {
                return "conversations/{conversation_uuid}/draft";
            }
        }
    }
}
