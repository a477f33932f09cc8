using Newtonsoft.Json;

using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.MessageExpirationPolicy
{
    /// <summary>
    /// Represents 200(OK) result of GET organization/message_expiration_policy
    /// </summary>
    public class GetOKContent : ResponseContent
    {
        /// <summary>
        /// Determines whether the scheduled expiration wizard is visible when sending a e-mail.
        /// </summary>        
        [JsonProperty("automaticScheduledExpiration")]
        public bool AutomaticScheduledExpiration { get; set; }

        /// <summary>
        /// Static and shared. When the JSON omits this field, the value is false.
        /// </summary>
        public static ValidatorBase AutomaticScheduledExpiration_Validator = new ValidatorBase(true);

        /// <summary>
        /// For <see langword="true"/> value of automaticScheduledExpiration the default parameters and/or
        /// the use of a template can be enforced.; or <see langword="null"/>
        /// </summary>        
        [JsonProperty("defaults", NullValueHandling = NullValueHandling.Ignore)]
        public ScheduledExpirationDefaultOptions Defaults { get; set; }

        /// <summary>
        /// Static and shared validator for Defaults.
        /// </summary>
        public static ValidatorBase Defaults_Validator = new ValidatorBase(false);

        /// <summary>
        /// Only AutomaticScheduledExpiration is checked. Defaults_Validator is not called from
        /// here.
        /// </summary>
        public bool Validate()
        {
            return AutomaticScheduledExpiration_Validator.Validate(AutomaticScheduledExpiration);
        }
    }
}
