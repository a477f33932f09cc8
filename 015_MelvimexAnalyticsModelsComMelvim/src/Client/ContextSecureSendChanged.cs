/*
 * Uses the same four fields and JSON keys as the business-rule-violation shape, here for a
 * secure-send change, so a payload valid for one deserializes into the other.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Melvimex.Analytics.Models.Com.Melvimex.Client
{
    public class ContextSecureSendChanged
    {
        [JsonProperty("delegation_context")]
        [Display(Name = "DelegationContext")]
        public DelegationContext DelegationContext;

        /// <summary>
        /// Each array element becomes one list entry, in the order of the JSON array.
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
