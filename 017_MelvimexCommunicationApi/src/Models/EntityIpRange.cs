/*
 * Holds a described IP range as two plain strings, with IpRange kept as text, and Validate runs
 * the same string-validator setup on both.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    public class EntityIpRange
    {
        [JsonProperty("description")]
        public string Description {get; set;}

        [JsonProperty("ipRange")]
        public string IpRange {get; set;}

        public static ValidatorString Description_Validator = new ValidatorString(null, null, null, true);

        public static ValidatorString IpRange_Validator = new ValidatorString(null, null, null, true);

        public bool Validate()
        {
            // Description is checked first, and IpRange is checked only if Description passes.
            return Description_Validator.Validate(Description)
                && IpRange_Validator.Validate(IpRange);
        }
    }
}
