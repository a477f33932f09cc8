/*
 * Parsed body of a successful push token read: a default notification flag plus the user's
 * NotificationToken list. Each field has a static validator that Validate applies.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Notifications.Push
{
    public class GetOKContent : ResponseContent
    {
        public static ValidatorBase SendNotificationsDefault_Validator = new ValidatorBase(true);

        [JsonProperty("sendNotificationsDefault")]
        public bool SendNotificationsDefault { get; set; }

        public static ValidatorArray UserTokens_Validator = new ValidatorArray(null, null, true, true);

        [JsonProperty("userTokens")]
        public System.Collections.Generic.ICollection<NotificationToken> UserTokens { get; set; }

        public bool Validate()
        {
            // These checks run left to right with &&, so the list validator is skipped once the
            // flag check fails.
            return SendNotificationsDefault_Validator.Validate(SendNotificationsDefault)
                && UserTokens_Validator.Validate(UserTokens);
        }
    }
}
