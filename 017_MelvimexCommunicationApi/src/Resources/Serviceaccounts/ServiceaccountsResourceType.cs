/*
 * Root of the serviceaccounts branch. Constructing it builds the whole chain down to Draft at
 * once, and every node receives the same ApiClient instance.
 */
namespace Melvimex.Communication.Api.Resources.Serviceaccounts
{
    public class ServiceaccountsResourceType
    {
        private readonly ApiClient proxy;

        public Melvimex.Communication.Api.Resources.Serviceaccounts.Conversations.ConversationsResourceType Conversations { get; private set; }

        internal ServiceaccountsResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            // The child is created once here and is never replaced.
            this.Conversations = new Melvimex.Communication.Api.Resources.Serviceaccounts.Conversations.ConversationsResourceType(proxy);
        }

        /// <summary>
        /// URI Path: serviceaccounts
        /// </summary>
        public string Url => "serviceaccounts";
    }
}
