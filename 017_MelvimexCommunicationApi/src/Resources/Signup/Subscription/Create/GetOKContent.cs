/*
 * Holds the body of a 200 reply to the subscription create GET: an email address and a full name,
 * each paired with a validator.
 */
using Newtonsoft.Json;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Signup.Subscription.Create
{
    public partial class GetOKContent : ResponseContent
    {
        public static ValidatorString EmailAddress_Validator = new ValidatorString(255, null, @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", true);

        [JsonProperty("emailAddress")]
        public string EmailAddress { get; set; }

        public static ValidatorString FullName_Validator = new ValidatorString(255, 1, null, true);

        [JsonProperty("fullName")]
        public string FullName { get; set; }

        public bool Validate()
        {
            // Both validators are built with true, so both fields are checked, EmailAddress first,
            // and the first failure ends the check.
            return EmailAddress_Validator.Validate(EmailAddress) && FullName_Validator.Validate(FullName);
        }
    }
}
