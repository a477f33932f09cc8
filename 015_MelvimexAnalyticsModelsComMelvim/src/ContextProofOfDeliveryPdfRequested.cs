namespace Melvimex.Analytics.Models.Com.Melvimex
{
    using System.ComponentModel.DataAnnotations;
    using Newtonsoft.Json;
    using OrganizationContextPlatform = Com.Melvimex.Platform.OrganizationContext;
    using MelvimexClientContextPlatform = Com.Melvimex.Platform.MelvimexClientContext;

    /// <summary>
    /// The Context attached to event schema `iglu:com.melvimex/proof_of_delivery_pdf_requested/jsonschema/1-0-0`
    /// </summary>
    public class ContextProofOfDeliveryPdfRequested
    {
        /// <summary>
        /// DelegationContext
        /// </summary>
        [JsonProperty(PropertyName = "delegation_context")]
        [Display(Name = "DelegationContext")]
        public DelegationContext DelegationContext;
        /// <summary>
        /// OrganizationContext
        /// </summary>
        [JsonProperty(PropertyName = "organization_context")]
        [Display(Name = "OrganizationContext")]
        public OrganizationContextPlatform OrganizationContextPlatform;
        /// <summary>
        /// MelvimexClientContext
        /// </summary>
        [JsonProperty(PropertyName = "melvimex_client_context")]
        [Display(Name = "MelvimexClientContext")]
        public MelvimexClientContextPlatform MelvimexClientContextPlatform;
        /// <summary>
        /// ConversationContext
        /// </summary>
        [JsonProperty(PropertyName = "conversation_context")]
        [Display(Name = "ConversationContext")]
        public ConversationContext ConversationContext;
    }
}
