/*
 * Request body that turns an API key on or off through the enabled flag. Validate runs the flag
 * through its static validator.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.Apikeys.ApikeyByUuid
{
    public class PutRequestParameter
    {
        public static ValidatorBase Enabled_Validator = new ValidatorBase(true);

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        public bool Validate()
        {
            return Enabled_Validator.Validate(Enabled);
        }
    }
}
