namespace Melvimex.Analytics.Models.Com.Melvimex
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using Newtonsoft.Json;

    /// <summary>
    /// The Context attached to event schema `iglu:com.melvimex/document_updated/jsonschema/1-0-0`
    /// </summary>
    public class ContextDocumentUpdated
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
        /// ZofpDraftContext
        /// </summary>
        [JsonProperty(PropertyName = "zofp_draft_context")]
        [Display(Name = "ZofpDraftContext")]
        public global::Melvimex.Analytics.Models.Com.Melvimex.Client.ZofpDraftContext ZofpDraftContextClient;
        /// <summary>
        /// ZofpInstanceContext
        /// </summary>
        [JsonProperty(PropertyName = "zofp_instance_context")]
        [Display(Name = "ZofpInstanceContext")]
        public global::Melvimex.Analytics.Models.Com.Melvimex.Client.ZofpInstanceContext ZofpInstanceContextClient;
    }
}
