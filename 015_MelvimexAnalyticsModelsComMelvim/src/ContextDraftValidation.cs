/*
 * Carries the contexts for a draft validation event, mapping a list of platform
 * business-rule-triggered contexts and one platform organization context to their snake_case JSON
 * keys for Newtonsoft serialization.
 */
namespace Melvimex.Analytics.Models.Com.Melvimex
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using Newtonsoft.Json;
    using BusinessRuleTriggeredContextPlatform = Com.Melvimex.Platform.BusinessRuleTriggeredContext;
    using OrganizationContextPlatform = Com.Melvimex.Platform.OrganizationContext;

    /// <summary>
    /// Both fields start null and no code here fills them, so callers set them before serializing.
    /// </summary>
    public class ContextDraftValidation
    {
        /// <summary>
        /// BusinessRuleTriggeredContext
        /// </summary>
        [JsonProperty(PropertyName = "business_rule_triggered_context")]
        [Display(Name = "BusinessRuleTriggeredContext")]
        public List<BusinessRuleTriggeredContextPlatform> BusinessRuleTriggeredContextPlatform;
        /// <summary>
        /// OrganizationContext
        /// </summary>
        [JsonProperty(PropertyName = "organization_context")]
        [Display(Name = "OrganizationContext")]
        public OrganizationContextPlatform OrganizationContextPlatform;
    }
}
