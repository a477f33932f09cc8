/*
 * Groups the delivery endpoints of one message. The constructor builds the self and service
 * resources with the same ApiClient, and Url returns the route template with both placeholders
 * unfilled.
 */
namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Deliver
{
    public class DeliverResourceType
    {
        private readonly ApiClient proxy;
        public Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Deliver.Self.SelfResourceType Self { get; private set; }
        public Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Deliver.Service.ServiceResourceType Service { get; private set; }
        /// <summary>
        /// Both children are created here and keep this proxy, so client settings such as the
        /// access token are read from it when their Post methods run.
        /// </summary>
        internal DeliverResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            Self = new Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Deliver.Self.SelfResourceType(proxy);
            Service = new Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Deliver.Service.ServiceResourceType(proxy);
        }

        public string Url
        {
            get
            {
                return "conversations/{conversation_uuid}/messages/{message_id}/deliver";
            }
        }
    }
}
