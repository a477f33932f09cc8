/*
 * Carries the same five context fields, under identical JSON keys, as the button-click shape, here
 * for a panel status change; Newtonsoft.Json reads and writes them as plain public fields.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Melvimex.Analytics.Models.Com.Melvimex.Client
{
    public class ContextPanelStatusChanged
    {
        /// <summary>
        /// A key absent from incoming JSON leaves its matching field null, so any field here may be
        /// unset.
        /// </summary>
        [Display(Name = "ConversationContext")]
        [JsonProperty("conversation_context")]
        public ConversationContext ConversationContext;

        [Display(Name = "DelegationContext")]
        [JsonProperty("delegation_context")]
        public DelegationContext DelegationContext;

        [JsonProperty("zofp_screen_context")]
        [Display(Name = "ZofpScreenContext")]
        public ZofpScreenContext ZofpScreenContextClient;

        [Display(Name = "ZofpDraftContext")]
        [JsonProperty("zofp_draft_context")]
        public ZofpDraftContext ZofpDraftContextClient;

        [Display(Name = "ZofpInstanceContext")]
        [JsonProperty("zofp_instance_context")]
        public ZofpInstanceContext ZofpInstanceContextClient;
    }
}
