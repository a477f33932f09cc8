/*
 * Holds the JSON body of a successful Smart Gateway settings read. Validate always reports
 * success.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Notifications.Gateways.Smart
{
    public class GetOKContent : ResponseContent
    {
        public static ValidatorBase SendSecuredSendingNotification_Validator = new ValidatorBase(false);

        /// <summary>
        /// The property is nullable and uses NullValueHandling.Ignore, so an absent or null JSON
        /// value leaves it null instead of false.
        /// </summary>
        [JsonProperty("sendSecuredSendingNotification", NullValueHandling = NullValueHandling.Ignore)]
        public bool? SendSecuredSendingNotification { get; set; }

        public bool Validate()
        {
            return true;
        }
    }
}
