namespace Melvimex.Analytics.Models.Com.Melvimex
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using Newtonsoft.Json;
    using AmsMessageMetadataContextPlatform = Com.Melvimex.Platform.AmsMessageMetadataContext;
    using ContentClassificationContextPlatform = Com.Melvimex.Platform.ContentClassificationContext;
    using OrganizationContextPlatform = Com.Melvimex.Platform.OrganizationContext;
    using SmtpMailFlowContextPlatform = Com.Melvimex.Platform.SmtpMailFlowContext;
    using MelvimexClientContextPlatform = Com.Melvimex.Platform.MelvimexClientContext;

    /// <summary>
    /// The Context attached to event schema `iglu:com.melvimex/melvimex_message_sent/jsonschema/1-0-0`
    /// </summary>
    /// <remarks>
    /// Contexts attached to the `melvimex_message_sent` event.
    /// </remarks>
    public class ContextMelvimexMessageSent
    {
        /// <summary>
        /// ConversationContext
        /// </summary>
        [JsonProperty(PropertyName = "conversation_context")]
        [Display(Name = "ConversationContext")]
        public ConversationContext ConversationContext;
        /// <summary>
        /// ContentClassificationContext
        /// </summary>
        [JsonProperty(PropertyName = "content_classification_context")]
        [Display(Name = "ContentClassificationContext")]
        public ContentClassificationContextPlatform ContentClassificationContextPlatform;
        /// <summary>
        /// AttachmentContext
        /// </summary>
        [JsonProperty(PropertyName = "attachment_context")]
        [Display(Name = "AttachmentContext")]
        public List<AttachmentContext> AttachmentContext;
        /// <summary>
        /// BusinessRuleViolationContext
        /// </summary>
        [JsonProperty(PropertyName = "business_rule_violation_context")]
        [Display(Name = "BusinessRuleViolationContext")]
        public List<global::Melvimex.Analytics.Models.Com.Melvimex.Client.BusinessRuleViolationContext> BusinessRuleViolationContextClient;
        /// <summary>
        /// BusinessRuleViolationContext
        /// </summary>
        [JsonProperty(PropertyName = "business_rule_violation_context_platform")]
        [Display(Name = "BusinessRuleViolationContext")]
        public List<global::Melvimex.Analytics.Models.Com.Melvimex.Platform.BusinessRuleViolationContext> BusinessRuleViolationContextPlatform;
        /// <summary>
        /// BusinessRuleTriggeredContext
        /// </summary>
        [JsonProperty(PropertyName = "business_rule_triggered_context")]
        [Display(Name = "BusinessRuleTriggeredContext")]
        public List<global::Melvimex.Analytics.Models.Com.Melvimex.Platform.BusinessRuleTriggeredContext> BusinessRuleTriggeredContextPlatform;
        /// <summary>
        /// DelegationContext
        /// </summary>
        [JsonProperty(PropertyName = "delegation_context")]
        [Display(Name = "DelegationContext")]
        public DelegationContext DelegationContext;
        /// <summary>
        /// DynamicBusinessRuleEnabledContext
        /// </summary>
        [JsonProperty(PropertyName = "dynamic_business_rule_enabled_context")]
        [Display(Name = "DynamicBusinessRuleEnabledContext")]
        public List<global::Melvimex.Analytics.Models.Com.Melvimex.Platform.DynamicBusinessRuleEnabledContext> DynamicBusinessRuleEnabledContextPlatform;
        /// <summary>
        /// LanguageDetectionContext
        /// </summary>
        [JsonProperty(PropertyName = "language_detection_context")]
        [Display(Name = "LanguageDetectionContext")]
        public global::Melvimex.Analytics.Models.Com.Melvimex.Platform.LanguageDetectionContext LanguageDetectionContextPlatform;
        /// <summary>
        /// MachineLearningContentClassificationContext
        /// </summary>
        [JsonProperty(PropertyName = "machine_learning_content_classification_context")]
        [Display(Name = "MachineLearningContentClassificationContext")]
        public List<global::Melvimex.Analytics.Models.Com.Melvimex.Platform.MachineLearningContentClassificationContext> MachineLearningContentClassificationContextPlatform;
        /// <summary>
        /// OrganizationContext
        /// </summary>
        [JsonProperty(PropertyName = "organization_context")]
        [Display(Name = "OrganizationContext")]
        public OrganizationContextPlatform OrganizationContextPlatform;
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
        public List<global::Melvimex.Analytics.Models.Com.Melvimex.Platform.RecipientContext> RecipientContextPlatform;
        /// <summary>
        /// SmtpMailFlowContext
        /// </summary>
        [JsonProperty(PropertyName = "smtp_mail_flow_context")]
        [Display(Name = "SmtpMailFlowContext")]
        public SmtpMailFlowContextPlatform SmtpMailFlowContextPlatform;
        /// <summary>
        /// WordListRuleEnabledContext
        /// </summary>
        [JsonProperty(PropertyName = "word_list_rule_enabled_context")]
        [Display(Name = "WordListRuleEnabledContext")]
        public List<global::Melvimex.Analytics.Models.Com.Melvimex.Platform.WordListRuleEnabledContext> WordListRuleEnabledContextPlatform;
        /// <summary>
        /// MelvimexClientContext
        /// </summary>
        [JsonProperty(PropertyName = "melvimex_client_context")]
        [Display(Name = "MelvimexClientContext")]
        public MelvimexClientContextPlatform MelvimexClientContextPlatform;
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
        /// AmsMessageMetadataContext
        /// </summary>
        [JsonProperty(PropertyName = "ams_message_metadata_context")]
        [Display(Name = "AmsMessageMetadataContext")]
        public AmsMessageMetadataContextPlatform AmsMessageMetadataContextPlatform;
    }
}
