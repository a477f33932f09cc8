namespace Melvimex.Analytics.Models.Com.Melvimex
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using Newtonsoft.Json;
    using RecipientContextPlatform = global::Melvimex.Analytics.Models.Com.Melvimex.Platform.RecipientContext;

    /// <summary>
    /// The Context attached to event schema `iglu:com.melvimex/gateway_email_submitted/jsonschema/1-0-0`
    /// </summary>
    /// <remarks>
    /// This event tracks each time the Melvimex gateway receives a new
    /// gateway-categorized email.
    /// </remarks>
    public class ContextGatewayEmailSubmitted
    {
        /// <summary>
        /// EmailHeaderContext
        /// </summary>
        [JsonProperty(PropertyName = "email_header_context")]
        [Display(Name = "EmailHeaderContext")]
        public List<EmailHeaderContext> EmailHeaderContext;
        /// <summary>
        /// AttachmentPropertiesContext
        /// </summary>
        [JsonProperty(PropertyName = "attachment_properties_context")]
        [Display(Name = "AttachmentPropertiesContext")]
        public List<AttachmentPropertiesContext> AttachmentPropertiesContext;
        /// <summary>
        /// RecipientContext
        /// </summary>
        [JsonProperty(PropertyName = "recipient_context")]
        [Display(Name = "RecipientContext")]
        public List<RecipientContextPlatform> RecipientContextPlatform;
        /// <summary>
        /// ContentClassificationContext
        /// </summary>
        [JsonProperty(PropertyName = "content_classification_context")]
        [Display(Name = "ContentClassificationContext")]
        public global::Melvimex.Analytics.Models.Com.Melvimex.Platform.ContentClassificationContext ContentClassificationContextPlatform;
        /// <summary>
        /// BusinessRuleTriggeredContext
        /// </summary>
        [JsonProperty(PropertyName = "business_rule_triggered_context")]
        [Display(Name = "BusinessRuleTriggeredContext")]
        public List<global::Melvimex.Analytics.Models.Com.Melvimex.Platform.BusinessRuleTriggeredContext> BusinessRuleTriggeredContextPlatform;
        /// <summary>
        /// BusinessRuleViolationContext
        /// </summary>
        [JsonProperty(PropertyName = "business_rule_violation_context")]
        [Display(Name = "BusinessRuleViolationContext")]
        public List<global::Melvimex.Analytics.Models.Com.Melvimex.Platform.BusinessRuleViolationContext> BusinessRuleViolationContextPlatform;
        /// <summary>
        /// OrganizationContext
        /// </summary>
        [JsonProperty(PropertyName = "organization_context")]
        [Display(Name = "OrganizationContext")]
        public global::Melvimex.Analytics.Models.Com.Melvimex.Platform.OrganizationContext OrganizationContextPlatform;
        /// <summary>
        /// SmtpMailFlowContext
        /// </summary>
        [JsonProperty(PropertyName = "smtp_mail_flow_context")]
        [Display(Name = "SmtpMailFlowContext")]
        public global::Melvimex.Analytics.Models.Com.Melvimex.Platform.SmtpMailFlowContext SmtpMailFlowContextPlatform;
    }
}
