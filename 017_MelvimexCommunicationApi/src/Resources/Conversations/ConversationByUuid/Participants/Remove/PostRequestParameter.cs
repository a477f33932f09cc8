/*
 * Body naming, by email address, the participant to remove. Validate checks only that address,
 * using the one validator declared here.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Participants.Remove
{
    public class PostRequestParameter
    {
        [JsonProperty("email")]
        public string Email { get; set; }
        public static ValidatorString Email_Validator = new ValidatorString(255, default, @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", true);
        
        public bool Validate()
        {
            return Email_Validator.Validate(this.Email);
        }
    }
}
