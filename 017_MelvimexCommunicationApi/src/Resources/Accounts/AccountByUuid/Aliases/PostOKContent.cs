/*
 * Holds the emailAddress returned in a 200 reply to the alias POST, checked by a static
 * ValidatorString built with the same arguments as the request parameter's.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Aliases
{
    public class PostOKContent : global::Melvimex.Communication.Api.Base.ResponseContent
    {
        public static global::Melvimex.Communication.Api.Base.ValidatorString EmailAddress_Validator = new global::Melvimex.Communication.Api.Base.ValidatorString(
            255,
            default(int?),
            "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$",
            true
        );

        [Newtonsoft.Json.JsonProperty("emailAddress")]
        public string EmailAddress { get; set; }
        
        public bool Validate()
        {
            // Returns the validator's verdict on this single field; nothing else is checked.
            return EmailAddress_Validator.Validate(this.EmailAddress);
        }
    }
}
