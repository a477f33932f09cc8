/*
 * Holds the body for a POST to the invites collection. Email is always written, the other three
 * fields are omitted when null, and Validate checks only the email.
 */
using System.Net.Http;
using Newtonsoft.Json;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Accounts.Invites
{
    public  class PostRequestParameter
    {
        /// <summary>
        /// The email property
        /// </summary>
        [JsonProperty("email")]
        public string Email { get; set; }
        /// <summary>
        /// Email has no NullValueHandling setting, so a null Email is still written as "email":
        /// null under Json.NET's default settings.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorString Email_Validator = new Melvimex.Communication.Api.Base.ValidatorString(255, null, @"^([\p{L}0-9!#$%&\'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&\'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", true);

        /// <summary>
        /// The full_name property
        /// </summary>
        [JsonProperty("fullName", NullValueHandling = NullValueHandling.Ignore)]
        public string FullName { get; set; }
        public static Melvimex.Communication.Api.Base.ValidatorString FullName_Validator = new Melvimex.Communication.Api.Base.ValidatorString(255, null, null, false);

        /// <summary>
        /// The invite_message property
        /// </summary>
        [JsonProperty("inviteMessage", NullValueHandling = NullValueHandling.Ignore)]
        public string InviteMessage { get; set; }
        /// <summary>
        /// Shares its first argument and its false with the matching validator on the PUT body.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorString InviteMessage_Validator = new Melvimex.Communication.Api.Base.ValidatorString(4096, null, null, false);

        /// <summary>
        /// The send_notification property
        /// </summary>
        [JsonProperty("sendNotification", NullValueHandling = NullValueHandling.Ignore)]
        public bool? SendNotification { get; set; }
        public static Melvimex.Communication.Api.Base.ValidatorBase SendNotification_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(false);
    
          
        /// <summary>
        /// Returns only the Email check's result; the FullName, InviteMessage and SendNotification
        /// validators are not consulted here.
        /// </summary>
        public bool Validate()
        {
            return
                Email_Validator.Validate(this.Email)
                ;
        }
    }
}
