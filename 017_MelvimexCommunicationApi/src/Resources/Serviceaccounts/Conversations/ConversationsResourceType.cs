/*
 * Middle node of the serviceaccounts/conversations path. It sends no request and holds the shared
 * ApiClient. Its one ConversationByUuid child is built in the constructor with that same client.
 */
namespace Melvimex.Communication.Api.Resources.Serviceaccounts.Conversations
{
    public class ConversationsResourceType
    {
        private readonly ApiClient proxy;

        public Melvimex.Communication.Api.Resources.Serviceaccounts.Conversations.ConversationByUuid.ConversationByUuidResourceType ConversationByUuid { get; private set; }

        internal ConversationsResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            // The child holds no conversation UUID; only its Url template names one.
            this.ConversationByUuid = new Melvimex.Communication.Api.Resources.Serviceaccounts.Conversations.ConversationByUuid.ConversationByUuidResourceType(proxy);
        }

        /// <summary>
        /// URI Path: serviceaccounts/conversations
        /// </summary>
        public string Url => "serviceaccounts/conversations";
    }
}
