/*
 * Holds the body of a successful KPI response as six numeric counters read from JSON. Each counter
 * is paired with a static ValidatorNumber. GetResponse in this namespace deserializes into this
 * type only when the status is OK. A caller can then run Validate to check every counter against
 * its validator.
 */
namespace Melvimex.Communication.Api.Resources.Insights.Kpis
{
    using Melvimex.Communication.Api;
    using Melvimex.Communication.Api.Base;
    using Newtonsoft.Json;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Web;

    public class GetOKContent : ResponseContent
    {
        /// <summary>
        /// The counters are double, not double?, so a field missing from the JSON leaves the
        /// property at 0. Validate cannot tell a missing value from a real zero.
        /// </summary>
        [JsonProperty("accountsSendingMelvimexMessages")]
        public double AccountsSendingMelvimexMessages { get; set; }
        /// <summary>
        /// Each validator is public and static, so all instances share it, and reassigning one
        /// changes validation for every KPI response. All six are built with the same arguments.
        /// </summary>
        public static ValidatorNumber AccountsSendingMelvimexMessages_Validator = new ValidatorNumber(null, null, false, null, false, true);

        [JsonProperty("potentialDataLeaksPreventedBeforeSending")]
        public double PotentialDataLeaksPreventedBeforeSending { get; set; }
        public static ValidatorNumber PotentialDataLeaksPreventedBeforeSending_Validator = new ValidatorNumber(null, null, false, null, false, true);

        [JsonProperty("potentialDataLeaksPreventedAfterSending")]
        public double PotentialDataLeaksPreventedAfterSending { get; set; }
        public static ValidatorNumber PotentialDataLeaksPreventedAfterSending_Validator = new ValidatorNumber(null, null, false, null, false, true);

        [JsonProperty("sentWithMelvimexAfterRuleTriggered")]
        public double SentWithMelvimexAfterRuleTriggered { get; set; }
        public static ValidatorNumber SentWithMelvimexAfterRuleTriggered_Validator = new ValidatorNumber(null, null, false, null, false, true);

        [JsonProperty("sentWithRecommendedVerificationMethod")]
        public double SentWithRecommendedVerificationMethod { get; set; }
        public static ValidatorNumber SentWithRecommendedVerificationMethod_Validator = new ValidatorNumber(null, null, false, null, false, true);

        [JsonProperty("melvimexMessagesOpenedByRecipient")]
        public double MelvimexMessagesOpenedByRecipient { get; set; }
        public static ValidatorNumber MelvimexMessagesOpenedByRecipient_Validator = new ValidatorNumber(null, null, false, null, false, true);

        /// <summary>
        /// Validate object based on the properties in the model
        /// </summary>
        public bool Validate()
        {
            // The six checks are joined with &&, so evaluation stops at the first counter that
            // fails, and the result is true only when all pass. The trailing true is the neutral
            // element of && and leaves the result unchanged.
            return
						AccountsSendingMelvimexMessages_Validator.Validate(this.AccountsSendingMelvimexMessages) && 
						PotentialDataLeaksPreventedBeforeSending_Validator.Validate(this.PotentialDataLeaksPreventedBeforeSending) && 
						PotentialDataLeaksPreventedAfterSending_Validator.Validate(this.PotentialDataLeaksPreventedAfterSending) && 
						SentWithMelvimexAfterRuleTriggered_Validator.Validate(this.SentWithMelvimexAfterRuleTriggered) && 
						SentWithRecommendedVerificationMethod_Validator.Validate(this.SentWithRecommendedVerificationMethod) && 
						MelvimexMessagesOpenedByRecipient_Validator.Validate(this.MelvimexMessagesOpenedByRecipient) &&
					true
				;
        }
    }
}
