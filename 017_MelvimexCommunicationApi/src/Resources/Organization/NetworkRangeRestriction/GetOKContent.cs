using Newtonsoft.Json;

using System.Collections.Generic;

using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.NetworkRangeRestriction
{
    /// <summary>
    /// Represents 200(OK) result of GET organization/network_range_restriction
    /// </summary>
    public class GetOKContent : ResponseContent
    {
        /// <summary>
        /// When enabled, and the user currently logs into Melvimex with an unrestricted range, which
        /// is a logon with a forwarded code, the mobile number is not needed and the code can be sent to the email.
        /// </summary>        
        [JsonProperty("allowNo2FAInRange")]
        public bool AllowNo2FAInRange { get; set; }

        /// <summary>
        /// Static and shared. A bool property always has a value, even when the JSON omits it
        /// (false).
        /// </summary>
        public static ValidatorBase AllowNo2FAInRange_Validator = new ValidatorBase(true);

        /// <summary>
        /// Prevent a user from logging into Melvimex if the ip range of the user login is not whitelisted
        /// </summary>        
        [JsonProperty("blockLoginOutOfRange")]
        public bool BlockLoginOutOfRange { get; set; }

        /// <summary>
        /// Same as above: a missing JSON value shows up here as false.
        /// </summary>
        public static ValidatorBase BlockLoginOutOfRange_Validator = new ValidatorBase(true);

        /// <summary>
        /// Client network IP address
        /// </summary>        
        [JsonProperty("clientIp")]
        public string ClientIp { get; set; }

        /// <summary>
        /// Static shared validator for ClientIp. Reassigning it affects every instance.
        /// </summary>
        public static ValidatorString ClientIp_Validator = new ValidatorString(null, null, null, true);

        /// <summary>
        /// An array containing a list of IP ranges that are whitelisted or blacklisted
        /// </summary>        
        [JsonProperty("items")]
        public ICollection<EntityIpRange> Items { get; set; }

        /// <summary>
        /// Static shared validator for the list of IP ranges.
        /// </summary>
        public static ValidatorArray Items_Validator = new ValidatorArray(null, null, false, true);

        /// <summary>
        /// The checks run left to right with &amp;&amp;. Evaluation stops at the first validator
        /// that fails, so later fields go unchecked.
        /// </summary>
        public bool Validate()
        {
            // Not called automatically after the response is deserialized.
            return AllowNo2FAInRange_Validator.Validate(AllowNo2FAInRange) && BlockLoginOutOfRange_Validator.Validate(BlockLoginOutOfRange) && ClientIp_Validator.Validate(ClientIp) && Items_Validator.Validate(Items);
        }
    }
}
