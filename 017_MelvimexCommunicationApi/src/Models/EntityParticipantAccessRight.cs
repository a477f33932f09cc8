/*
 * Holds a participant's access right: its type, whether it can be changed, a verification-problem
 * flag, and optional challenge text and verification method. Validate checks the three
 * non-optional values.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    public class EntityParticipantAccessRight
    {
        /// <summary>
        /// The enum is converted by TolerantStringEnumConverter.
        /// </summary>
        [JsonProperty("accessRightType")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public EAccessRightType AccessRightType {get; set;}

        [JsonProperty("canChangeAccessRight")]
        public bool CanChangeAccessRight {get; set;}

        [JsonProperty("challengeInformation", NullValueHandling = NullValueHandling.Ignore)]
        public string ChallengeInformation {get; set;}

        [JsonProperty("verificationProblem")]
        public bool VerificationProblem {get; set;}

        /// <summary>
        /// This is nullable and ignored when null, so an unset method produces no
        /// "verificationMethod" member on write.
        /// </summary>
        [JsonProperty("verificationMethod", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public EVerificationMethodType? VerificationMethod {get; set;}

        public static ValidatorBase AccessRightType_Validator = new ValidatorBase(true);

        public static ValidatorBase CanChangeAccessRight_Validator = new ValidatorBase(true);

        public static ValidatorString ChallengeInformation_Validator = new ValidatorString(null, null, null, false);

        public static ValidatorBase VerificationProblem_Validator = new ValidatorBase(true);

        public static ValidatorBase VerificationMethod_Validator = new ValidatorBase(false);

        /// <summary>
        /// Checks AccessRightType, then CanChangeAccessRight, then VerificationProblem, and
        /// &amp;&amp; stops at the first false.
        /// </summary>
        public bool Validate()
        {
            return AccessRightType_Validator.Validate(AccessRightType)
                && CanChangeAccessRight_Validator.Validate(CanChangeAccessRight)
                && VerificationProblem_Validator.Validate(VerificationProblem);
        }
    }
}
