/*
 * Intermediate node for the conversation starters path: it sends nothing itself and only exposes
 * ConversationByUuid, built once around the ApiClient it receives.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Resources.Branding.ConversationStarters.ConversationByUuid;

namespace Melvimex.Communication.Api.Resources.Branding.ConversationStarters
{
    /// <summary>
    /// Type-safe class for the 'ConversationStarters' resource
    /// </summary>
    public class ConversationStartersResourceType
    {
        #region class ConversationStartersResourceType
    
        private readonly ApiClient proxy;
    
        public ConversationByUuidResourceType ConversationByUuid{ get; private set; }
    
        internal ConversationStartersResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
    
            // The child shares this client, so its requests use the token and default cancel
            // factory set there.
            this.ConversationByUuid = new ConversationByUuidResourceType(proxy);
        }


        /// <summary>
        /// Url of the 'ConversationStarters' resource
        /// </summary>
        public string Url { get { return "branding/conversation_starters";  } }
    
        #endregion class ConversationStartersResourceType
    }
}
