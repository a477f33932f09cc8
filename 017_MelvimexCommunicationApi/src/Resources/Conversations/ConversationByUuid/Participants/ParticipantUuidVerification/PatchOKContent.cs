/*
 * Model for the verification settings returned after a successful update. It holds two enums read
 * through a tolerant converter, two flags and an optional challenge text.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Participants.ParticipantUuidVerification
{
    ///<summary>
    /// Verification settings have been updated
    ///</summary>
    public class PatchOKContent: ResponseContent
    {
        [JsonProperty("accessRightType")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public EAccessRightType AccessRightType { get; set; }
        [JsonProperty("canChangeAccessRight")]
        public bool CanChangeAccessRight { get; set; }
        [JsonProperty("challengeInformation", NullValueHandling = NullValueHandling.Ignore)]
        public string ChallengeInformation { get; set; }
        [JsonProperty("verificationProblem")]
        public bool VerificationProblem { get; set; }
        [JsonProperty("verificationMethod", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public EVerificationMethodType? VerificationMethod { get; set; }
        public static ValidatorBase AccessRightType_Validator = new ValidatorBase(true);
        public static ValidatorBase CanChangeAccessRight_Validator = new ValidatorBase(true);
        public static ValidatorString ChallengeInformation_Validator = new ValidatorString(null, null, null, false);
        public static ValidatorBase VerificationProblem_Validator = new ValidatorBase(true);
        public static ValidatorBase VerificationMethod_Validator = new ValidatorBase(false);
        
        public bool Validate()
        {
            // Checks only the three value-type members, which always hold a value after
            // deserialization. The ChallengeInformation and VerificationMethod validators exist
            // but are not part of this result.
            return AccessRightType_Validator.Validate(this.AccessRightType)
            && CanChangeAccessRight_Validator.Validate(this.CanChangeAccessRight)
            && VerificationProblem_Validator.Validate(this.VerificationProblem);
        }
    }
}
