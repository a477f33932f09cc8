using Newtonsoft.Json;

using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.NetworkRangeRestriction
{
    /// <summary>
    /// Represents "application/json" body content, bound to POST organization/network_range_restriction
    /// </summary>
    public class PostRequestParameter
    {
        /// <summary>
        /// A string describing the IP range; or <see langword="null"/>
        /// </summary>        
        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Description may be left null, per its doc comment. Its validator is static and shared.
        /// </summary>
        public static ValidatorString Description_Validator = new ValidatorString(null, null, null, true);

        /// <summary>
        /// A string containing an available IP range formatted as INET4 (CIDR)
        /// </summary>        
        [JsonProperty("ipRange")]
        public string IpRange { get; set; }

        /// <summary>
        /// The CIDR format is not parsed on the client. Only IpRange_Validator is applied, and only
        /// when validation runs.
        /// </summary>
        public static ValidatorString IpRange_Validator = new ValidatorString(null, null, null, true);

        /// <summary>
        /// Runs only from the request methods, and only when OnValidationError is set.
        /// </summary>
        public bool Validate()
        {
            return Description_Validator.Validate(Description) && IpRange_Validator.Validate(IpRange);
        }
    }
}
