/*
 * Body for the participant verification PATCH, carrying one AccessRightSetup object. Validate runs
 * its single validator, and the resource type consults it only when the client has a validation
 * handler.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Participants.ParticipantUuidVerification
{
    public class PatchRequestParameter
    {
        [JsonProperty("accessRightSetup")]
        public AccessRightSetup AccessRightSetup { get; set; }
        public static ValidatorBase AccessRightSetup_Validator = new ValidatorBase(true);
        
        public bool Validate()
        {
            return AccessRightSetup_Validator.Validate(this.AccessRightSetup);
        }
    }
}
