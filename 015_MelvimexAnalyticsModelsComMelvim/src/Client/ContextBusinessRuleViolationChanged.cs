/*
 * Bundles the context objects for a business-rule-violation change; Newtonsoft.Json maps each
 * public field to the snake_case key in its JsonProperty attribute.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Melvimex.Analytics.Models.Com.Melvimex.Client
{
    public class ContextBusinessRuleViolationChanged
    {
        [Display(Name = "DelegationContext")]
        [JsonProperty("delegation_context")]
        public DelegationContext DelegationContext;

        /// <summary>
        /// Filled from a JSON array; a missing key leaves this null rather than an empty list.
        /// </summary>
        [JsonProperty("business_rule_violation_context")]
        [Display(Name = "BusinessRuleViolationContext")]
        public List<BusinessRuleViolationContext> BusinessRuleViolationContextClient;

        [JsonProperty("zofp_draft_context")]
        [Display(Name = "ZofpDraftContext")]
        public ZofpDraftContext ZofpDraftContextClient;

        [JsonProperty("zofp_instance_context")]
        [Display(Name = "ZofpInstanceContext")]
        public ZofpInstanceContext ZofpInstanceContextClient;
    }
}
