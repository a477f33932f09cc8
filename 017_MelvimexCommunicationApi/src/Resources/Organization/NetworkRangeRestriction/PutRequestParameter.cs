using Newtonsoft.Json;

using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.NetworkRangeRestriction
{
    /// <summary>
    /// Represents "application/json" body content, bound to PUT organization/network_range_restriction
    /// </summary>
    public class PutRequestParameter
    {
        /// <summary>
        /// When enabled, and the user currently logs into Melvimex with an unrestricted range, which
        /// is a logon with a forwarded code, the mobile number is not needed and the code can be sent to the email.
        /// </summary>        
        [JsonProperty("allowNo2FAInRange")]
        public bool AllowNo2FAInRange { get; set; }

        /// <summary>
        /// Bool fields always serialize, so leaving this unset sends false and does not keep the
        /// current server value.
        /// </summary>
        public static ValidatorBase AllowNo2FAInRange_Validator = new ValidatorBase(true);

        /// <summary>
        /// Prevent a user from logging into Melvimex if the ip range of the user login is not whitelisted
        /// </summary>        
        [JsonProperty("blockLoginOutOfRange")]
        public bool BlockLoginOutOfRange { get; set; }

        /// <summary>
        /// Like the field above, an unset value is sent as false.
        /// </summary>
        public static ValidatorBase BlockLoginOutOfRange_Validator = new ValidatorBase(true);

        /// <summary>
        /// Both flags are checked with &amp;&amp;. Evaluation stops at the first failure.
        /// </summary>
        public bool Validate()
        {
            return AllowNo2FAInRange_Validator.Validate(AllowNo2FAInRange) && BlockLoginOutOfRange_Validator.Validate(BlockLoginOutOfRange);
        }
    }
}
