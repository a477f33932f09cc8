/*
 * Path node for one conversation under serviceaccounts. It sends no request of its own, and
 * nothing here substitutes the {conversation_uuid} placeholder in Url. Its only job is to pass the
 * shared client down to its Draft child.
 */
namespace Melvimex.Communication.Api.Resources.Serviceaccounts.Conversations.ConversationByUuid
{
    public class ConversationByUuidResourceType
    {
        private readonly ApiClient proxy;

        public Melvimex.Communication.Api.Resources.Serviceaccounts.Conversations.ConversationByUuid.Draft.DraftResourceType Draft { get; private set; }

        internal ConversationByUuidResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            // Draft is built once, with the same proxy, and is never reassigned afterwards.
            this.Draft = new Melvimex.Communication.Api.Resources.Serviceaccounts.Conversations.ConversationByUuid.Draft.DraftResourceType(proxy);
        }

        /// <summary>
        /// URI Path: serviceaccounts/conversations/{conversation_uuid}
        /// </summary>
        public string Url => "serviceaccounts/conversations/{conversation_uuid}";
    }
}
