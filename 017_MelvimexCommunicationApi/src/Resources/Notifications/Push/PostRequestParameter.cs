/*
 * Body for registering a push subscription: the subscription type and the token. Validate checks
 * each with its static validator.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Notifications.Push
{
    public class PostRequestParameter
    {
        public static ValidatorBase PushSubscriptionType_Validator = new ValidatorBase(true);

        /// <summary>
        /// Enum list for PushSubscriptionType.
        /// </summary>
        [JsonProperty("pushSubscriptionType")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public EPushSubscriptionType PushSubscriptionType { get; set; }

        public static ValidatorString Token_Validator = new ValidatorString(null, null, default, true);

        [JsonProperty("token")]
        public string Token { get; set; }

        public bool Validate()
        {
            // This short-circuits: Token is validated only when the subscription type passes.
            return PushSubscriptionType_Validator.Validate(PushSubscriptionType)
                && Token_Validator.Validate(Token);
        }
    }
}
