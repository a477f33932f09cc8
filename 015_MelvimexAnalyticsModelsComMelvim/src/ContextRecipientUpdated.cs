namespace Melvimex.Analytics.Models.Com.Melvimex
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using Newtonsoft.Json;
    using OrganizationContextPlatform = Com.Melvimex.Platform.OrganizationContext;
    using RecipientContextPlatform = global::Melvimex.Analytics.Models.Com.Melvimex.Platform.RecipientContext;
    using MelvimexClientContextPlatform = global::Melvimex.Analytics.Models.Com.Melvimex.Platform.MelvimexClientContext;

    /// <summary>
    /// The Context attached to event schema `iglu:com.melvimex/recipient_updated/jsonschema/1-0-0`
    /// </summary>
    /// <remarks>
    /// Contexts attached to the `recipient_updated` event.
    /// </remarks>
    public class ContextRecipientUpdated
    {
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
        /// <summary>
        /// MelvimexClientContext
        /// </summary>
        [JsonProperty(PropertyName = "melvimex_client_context")]
        [Display(Name = "MelvimexClientContext")]
        public MelvimexClientContextPlatform MelvimexClientContextPlatform;
        /// <summary>
        /// OrganizationContext
        /// </summary>
        [JsonProperty(PropertyName = "organization_context")]
        [Display(Name = "OrganizationContext")]
        public OrganizationContextPlatform OrganizationContextPlatform;
    }
}
