/*
 * Body for updating the user's default push notification setting. Validate checks the single
 * boolean flag with its static validator.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Notifications.Push
{
    public class PutRequestParameter
    {
        public static ValidatorBase SendNotificationsDefault_Validator = new ValidatorBase(true);

        [JsonProperty("sendNotificationsDefault")]
        public bool SendNotificationsDefault { get; set; }

        public bool Validate()
        {
            return SendNotificationsDefault_Validator.Validate(SendNotificationsDefault);
        }
    }
}
