/*
 * Groups five context objects for a button-click event into one JSON shape; each public field is
 * bound by its JsonProperty key, so renaming a field leaves the wire format unchanged.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Melvimex.Analytics.Models.Com.Melvimex.Client
{
    public class ContextButtonClicked
    {
        /// <summary>
        /// The Display name drops the Client suffix that the field name carries.
        /// </summary>
        [JsonProperty("zofp_screen_context")]
        [Display(Name = "ZofpScreenContext")]
        public ZofpScreenContext ZofpScreenContextClient;

        [Display(Name = "ConversationContext")]
        [JsonProperty("conversation_context")]
        public ConversationContext ConversationContext;

        [Display(Name = "DelegationContext")]
        [JsonProperty("delegation_context")]
        public DelegationContext DelegationContext;

        [JsonProperty("zofp_draft_context")]
        [Display(Name = "ZofpDraftContext")]
        public ZofpDraftContext ZofpDraftContextClient;

        [JsonProperty("zofp_instance_context")]
        [Display(Name = "ZofpInstanceContext")]
        public ZofpInstanceContext ZofpInstanceContextClient;
    }
}
