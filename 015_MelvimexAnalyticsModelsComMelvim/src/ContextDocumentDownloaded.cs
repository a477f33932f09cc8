namespace Melvimex.Analytics.Models.Com.Melvimex
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using Newtonsoft.Json;
    using RecipientContextPlatform = global::Melvimex.Analytics.Models.Com.Melvimex.Platform.RecipientContext;

    /// <summary>
    /// The Context attached to event schema `iglu:com.melvimex/document_downloaded/jsonschema/1-1-0`
    /// </summary>
    /// <remarks>
    /// Contexts attached to the `document_downloaded` event.
    /// </remarks>
    public class ContextDocumentDownloaded
    {
        /// <summary>
        /// ConversationContext
        /// </summary>
        [JsonProperty(PropertyName = "conversation_context")]
        [Display(Name = "ConversationContext")]
        public ConversationContext ConversationContext;
        /// <summary>
        /// DocumentContext
        /// </summary>
        [JsonProperty(PropertyName = "document_context")]
        [Display(Name = "DocumentContext")]
        public List<DocumentContext> DocumentContext;
        /// <summary>
        /// DelegationContext
        /// </summary>
        [JsonProperty(PropertyName = "delegation_context")]
        [Display(Name = "DelegationContext")]
        public DelegationContext DelegationContext;
        /// <summary>
        /// ZofpInstanceContext
        /// </summary>
        [JsonProperty(PropertyName = "zofp_instance_context")]
        [Display(Name = "ZofpInstanceContext")]
        public global::Melvimex.Analytics.Models.Com.Melvimex.Client.ZofpInstanceContext ZofpInstanceContextClient;
        /// <summary>
        /// RecipientContext
        /// </summary>
        [JsonProperty(PropertyName = "recipient_context")]
        [Display(Name = "RecipientContext")]
        public List<global::Melvimex.Analytics.Models.Com.Melvimex.Client.RecipientContext> RecipientContextClient;
        /// <summary>
        /// RecipientContext
        /// </summary>
        [JsonProperty(PropertyName = "recipient_context_platform")]
        [Display(Name = "RecipientContext")]
        public List<RecipientContextPlatform> RecipientContextPlatform;
    }
}
