/*
 * Request body for updating Smart Gateway settings. Validate runs the single boolean field through
 * its static validator.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Notifications.Gateways.Smart
{
    public class PutRequestParameter
    {
        public static ValidatorBase SendSecuredSendingNotification_Validator = new ValidatorBase(true);

        /// <summary>
        /// The property is non-nullable, so false is serialized whenever the caller leaves it
        /// unset.
        /// </summary>
        [JsonProperty("sendSecuredSendingNotification")]
        public bool SendSecuredSendingNotification { get; set; }

        public bool Validate()
        {
            return SendSecuredSendingNotification_Validator.Validate(SendSecuredSendingNotification);
        }
    }
}
